/*
 * Draws one score tile with an icon, the current value, and a name label that crossfades into a
 * signed difference label while a preview is shown. SetCurrentValue stores the baseline,
 * SetPreviewValue compares a candidate value against it and colours the change, and ResetPreview
 * restores the baseline view. The differenceShow flag keeps the fade calls from repeating.
 * SetInvertPositive flips the colours for parameters where a lower number is better.
 */
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using Color = UnityEngine.Color;

namespace DB.GUI.Garage.Tuning
{
    public class ParamSlot : Rect
    {
        TexturedRect icon;
        Label valueLabel;
        Label nameLabel;
        Label differenceLabel;
        int currentValue;
        /// <summary>
        /// Tracks whether the difference label is faded in; it starts false to match the hidden
        /// differenceLabel.
        /// </summary>
        bool differenceShow;
        bool positiveInvert;

        /// <summary>
        /// Seconds for each crossfade between the name and difference labels.
        /// </summary>
        const float fadeTime = 0.2f;

        public ParamSlot()
        {
            Style("width:0.2342sh;height:0.0960sh;");
            
            valueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.left, TextVAlign.top, null)
                .SDF_SetThreshold(0.1f, 0.5f)
                .MakeDynamic()
                .SetText("999")
                .Style("width:0.125sh;height:0.0592sh;left:0.102sh;top:-0.005sh;")
                .AppendTo(this) as Label;

            nameLabel = new Label(new Unit(0.035f, SUnit.screenHeight), TextAlign.left, TextVAlign.top, null)
                .SDF_SetThreshold(0.1f, 0.5f)
                .SetText("999")
                .Style("width:0.125sh;height:0.0592sh;left:0.102sh;top:0.045sh;")
                .AppendTo(this) as Label;

            // Sits at the same spot as nameLabel so the two can crossfade; it stays hidden until
            // the first preview that differs from the baseline.
            differenceLabel = new Label(new Unit(0.035f, SUnit.screenHeight), TextAlign.left, TextVAlign.top, null)
                .SDF_SetThreshold(0.1f, 0.5f)
                .MakeDynamic()
                .SetText("+33")
                .Style("width:0.125sh;height:0.0592sh;left:0.102sh;top:0.045sh;")
                .AppendTo(this)
                .Hide() as Label;
        }

        /// <summary>
        /// Reads the static atlas, so a MenuTuningTree must have been constructed first.
        /// </summary>
        public ParamSlot SetIcon(string icon)
        {
            Atlas atlas = MenuTuningTree.textureAtlas;

            this.icon = new TexturedRect()
                .SetSprite(atlas[icon], SpriteSetMode.textureAndSize)
                .Style("left:0.0sh;")
                .AppendTo(this) as TexturedRect;

            return this;
        }

        public ParamSlot SetParamName(string name)
        {
            Atlas atlas = MenuTuningTree.textureAtlas;

            nameLabel.SetText(name);

            return this;
        }

        /// <summary>
        /// Only resets the value text; a difference already showing stays until ResetPreview or an
        /// equal preview hides it.
        /// </summary>
        public ParamSlot SetCurrentValue(int value)
        {
            currentValue = value;

            valueLabel.SetText(value.ToString()).color = Color.white;

            return this;
        }

        /// <summary>
        /// With current 100 and preview 120, the value reads 120 and the difference +20, both
        /// green; after SetInvertPositive both turn red. A preview of 80 gives -20 with the colours
        /// swapped.
        /// </summary>
        public ParamSlot SetPreviewValue(int prewScore)
        {
            if (positiveInvert)
            {
                if (prewScore > currentValue)
                {
                    valueLabel.SetText(prewScore.ToString()).color = Color.red;
                    differenceLabel.SetText(string.Format("+{0}", prewScore - currentValue)).color = Color.red;
                }
                else if (prewScore < currentValue)
                {
                    valueLabel.SetText(prewScore.ToString()).color = Color.green;
                    differenceLabel.SetText(string.Format("-{0}", currentValue - prewScore)).color = Color.green;
                }
            }
            else
            {
                if (prewScore > currentValue)
                {
                    valueLabel.SetText(prewScore.ToString()).color = Color.green;
                    differenceLabel.SetText(string.Format("+{0}", prewScore - currentValue)).color = Color.green;
                }
                else if (prewScore < currentValue)
                {
                    valueLabel.SetText(prewScore.ToString()).color = Color.red;
                    differenceLabel.SetText(string.Format("-{0}", currentValue - prewScore)).color = Color.red;
                }
            }


            // An equal preview leaves the texts above untouched; HideDifference then restores the
            // white baseline if an earlier preview had changed it.
            if (prewScore == currentValue) {
                HideDifference();
            } else {
                ShowDifference();    
            }
            

            return this;
        }

        public ParamSlot ResetPreview()
        {
            HideDifference();
            return this;
        }

        public ParamSlot SetInvertPositive()
        {
            positiveInvert = true;
            return this;
        }

        
        void ShowDifference ()
        {
            if (differenceShow) return;

            differenceShow = true;
            nameLabel.FadeOut(fadeTime);
            differenceLabel.FadeIn(fadeTime);
        }

        void HideDifference ()
        {
            if (!differenceShow) return; 

            differenceShow = false;
            // Restores the baseline text and colour that SetPreviewValue overwrote.
            valueLabel.SetText(currentValue.ToString()).color = Color.white;
            nameLabel.FadeIn(fadeTime);
            differenceLabel.FadeOut(fadeTime);
        }
    }
}
