/*
 * Draws the tire-heating HUD for a drag race and drives it from a TireHeating state object. The
 * constructor builds the whole HUD at once: a shaking timer panel, 42 ratio segments, a progress
 * bar with 25/50/75% splitters and a maximum marker, an optimal-range bar, and a throttle button
 * that writes heatState.throttle from touch. On each Update it reads heatState to size the bars,
 * recolour segments and advance currentGripZone, and UpdateGrisZone shows the matching zone label.
 * Callbacks on heatState drive the ending: onReady reveals the timer and drops the start prompt,
 * and onComplited plays a rating sequence, fades to black, removes the HUD and calls
 * race.EndHeating.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra;
using LanteTra.UI;
using DB.Race;
using DB.Race.Drag;
using DB.Physic.Car;
using DB.GUI.Cameras;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Race
{
    public class TireHeating_Old : Rect
    {
        /// <summary>
        /// Assigned partway through the constructor and read on every Update; the callbacks at the
        /// end use the same object.
        /// </summary>
        TireHeating heatState;
        /// <summary>
        /// Segments laid out left to right; segment i counts as filled once currentRatio reaches (i
        /// + 1) / 42.
        /// </summary>
        TexturedRect[] ratioSectors;
        TexturedRect progress;
        TexturedRect heatRange;
        /// <summary>
        /// Last state painted per segment, parallel to ratioSectors; every entry starts as none,
        /// which Update never computes, so the first pass repaints all segments.
        /// </summary>
        SegmentState[] segmentsState;

        /// <summary>
        /// Both are in whole pixels because they are truncated to int. At a screen height of 1080,
        /// segmentWidth is (int)19.87 = 19 and segmentOffset is (int)352.8 = 352.
        /// </summary>
        float segmentOffset;
        float segmentWidth;

        /// <summary>
        /// Set to true by the prepare timer 1.4 s after construction; nothing in this class reads
        /// it.
        /// </summary>
        public bool ready = false;

        /// <summary>
        /// 0 to 3 count the 25% steps of maximumProgress already passed, 4 means the maximum
        /// reached 1, and 5 is set on completion; from 4 up, no zone label is shown.
        /// </summary>
        int currentGripZone;
        /// <summary>
        /// Entries 0 to 2 are the splitters at 25, 50 and 75 percent, and entry 3 is the marker
        /// that follows maximumProgress.
        /// </summary>
        TexturedRect[] gripZones;

        TexturedRect timerIcon;
        Label timerLabel;

        /// <summary>
        /// Holds the start prompt until onReady removes it, then is reassigned to hold the rating
        /// labels on completion.
        /// </summary>
        Element prepare;
        Element gridZoneStatus;
        /// <summary>
        /// Jitter sequence of the current zone label; it is removed together with gridZoneStatus.
        /// </summary>
        ActionSequence zondeSec;

        /// <summary>
        /// none exists only as the initial value of segmentsState, which forces the first repaint.
        /// </summary>
        enum SegmentState
        {
            none,
            active,
            activeOptimal,
            empty,
            emptyOptimal,
        }

        public TireHeating_Old(Drag_Base race, TireHeating heatState, BurnOut camera)
        {
            Style("width:100%;height:100%;").AppendToRoot().SetName("heating_old");
            Atlas mainAtlas = Atlas.Get("race");

            #region Timer Body
            Element timerBg = 
            new TexturedRect().SetSprite(mainAtlas["heat_timer_bg"], SpriteSetMode.textureAndSize)
            .Style("bottom:0.1sh;left:0.1sh;pixel-correction:0.04 #sh")
            .AppendTo(this);
            // Initial tilt; the timer below replaces it at each shake step.
            timerBg.rotationAngle = 3;

            // Each index across posBottom, posLeft, posPixOr, rotation and delay is one step of
            // the timer panel's shake, so all five arrays must have the same length.
            float[] posBottom = new float[] 
            {
                0.07f,
                0.02f,
                0.0276f,
            };
            float[] posLeft = new float[] 
            {
                0.03f,
                0.08f,
                0.0302f,
            };
            float[] posPixOr = new float[] 
            {
                -0.01f,
                -0.02f,
                0.00f,
            };
            float[] rotation = new float[] 
            {
                -2.5f,
                4,
                0,
            };
            float[] delay = new float[] 
            {
                -0.1f,
                0.17f,
                0.1f,
            };

            // The step index is shared by the timer closure. After posBottom.Length (3) calls,
            // repeat is switched off and the panel stays at its last step: 0.0302 sh left, 0.0276
            // sh bottom, no rotation and no pixel correction.
            int stepCount = 0;
            new Timer(0.2f, delegate ()
            {
                timerBg.left = new Unit(posLeft[stepCount], SUnit.screenHeight);
                timerBg.bottom = new Unit(posBottom[stepCount], SUnit.screenHeight);
                timerBg.rotationAngle = rotation[stepCount];
                float s = posPixOr[stepCount];
                timerBg.pixelSizeCorrect = new StyleRect(s, s, s, s, SUnit.screenHeight);
                // Sets the interval before the next step from the delay array.
                Timer.current.delay = delay[stepCount];

                stepCount++;
                if (stepCount == posBottom.Length)
                    Timer.current.repeat = false;
            });
            #endregion
            #region Search current grip zone
            // The starting zone comes from the current progress, so zones already reached at
            // construction are not announced; below 0.25 it stays 0. Update later compares against
            // maximumProgress, not progress.
            if (heatState.progress >= 0.75f)
                currentGripZone = 3;
            else if (heatState.progress >= 0.5f)
                currentGripZone = 2;
            else if (heatState.progress >= 0.25f)
                currentGripZone = 1;
            #endregion

            #region Ration sectors
            ratioSectors = new TexturedRect[42];
            segmentsState = new SegmentState[ratioSectors.Length];

            float parentSize = LanteTra.UI.GUI.active.screenHeight;
            // Rounding down to whole pixels keeps the segment positions, computed as offset plus i
            // times width, on pixel boundaries.
            segmentWidth = (int)(0.0184f * parentSize);
            segmentOffset = (int)(0.3267f * parentSize);
            for (int i = 0; i < ratioSectors.Length; i++)
            {
                TexturedRect ratioSector = new TexturedRect().MakeDynamic().SetSprite(mainAtlas["heat_ratio_segment"],
                    SpriteSetMode.textureAndSize)
                .Style("bottom:0.0973sh;left:" + (segmentOffset + i * segmentWidth)
                    + "px;pixel-correction:0.04,0.025 #sh")
                .AppendTo(this)
                .Hide() as TexturedRect;

                // The first step's duration grows by 0.01 s per index, staggering the reveal from
                // 0.6 s for segment 0 to 1.01 s for segment 41. The segments then lose their pixel
                // correction and darken to the empty colour that Update also uses.
                ratioSector.Animate(0.6f + i * 0.01f,
                new Animations.SetVisibility(true))
                .Animate(0.3f,
                    new Animations.PixrlCorrection(0f))
                .Animate(0.15f,
                    new Animations.Color(new Color(0.0823f, 0.0823f, 0.0823f)));
                ratioSectors[i] = ratioSector;
            }
            #endregion

            #region GripGrid
            // The grid bar starts hidden with zero width and widens during its 0.5 s width
            // animation; the progress bar and splitters are children of it.
            Element gripGridLoop = new TexturedRect().SetSprite(mainAtlas["heat_grid_loop"],
                SpriteSetMode.textureAndSize)
                .Style("bottom:0.0302sh;left:0.325sh;width:0.0sh;color:#f00;")
                .AppendTo(this)
                .Hide();
            gripGridLoop.Animate(0.6f,
                new Animations.SetVisibility(true))
                .Animate(0.5f,
                    new Animations.Width(0.725f))
                .Animate(0.15f,
                    new Animations.Color(new Color(0.0823f, 0.0823f, 0.0823f)));

            // The end caps wait 1.1 s, the 0.6 s plus 0.5 s of the bar's reveal and widening, then
            // darken together with the bar.
            new TexturedRect().SetSprite(mainAtlas["heat_grid_left"],
                SpriteSetMode.textureAndSize)
                .Style("right:100%;color:#f00;")
                .SetOuter(true)
                .AppendTo(gripGridLoop)
                .Animate(1.1f,
                    new Animations.Delay())
                .Animate(0.15f,
                    new Animations.Color(new Color(0.0823f, 0.0823f, 0.0823f)));

            new TexturedRect().SetSprite(mainAtlas["heat_grid_right"],
                SpriteSetMode.textureAndSize)
                .Style("left:100%;color:#f00;")
                .SetOuter(true)
                .AppendTo(gripGridLoop)
                .Animate(1.1f, 
                    new Animations.Delay())
                .Animate(0.15f,
                    new Animations.Color(new Color(0.0823f, 0.0823f, 0.0823f)));
            #endregion

            #region Progress
            // Because progress is a child of gripGridLoop, the percent width set in Update is
            // relative to the grid bar, so 0.5 progress fills half of it.
            progress = new TexturedRect().MakeDynamic().SetSprite(mainAtlas["heat_grid_loop"],
                SpriteSetMode.textureAndSize)
                .Style("left:0px;top:0px;color:#f00;")
                .AppendTo(gripGridLoop) as TexturedRect;

            new TexturedRect().SetSprite(mainAtlas["heat_grid_left"],
                SpriteSetMode.textureAndSize)
                .Style("right:100%;color:#f00;")
                .SetOuter(this)
                .AppendTo(progress);

            new TexturedRect().SetSprite(mainAtlas["heat_grid_right"],
                SpriteSetMode.textureAndSize)
                .Style("left:100%;color:#f00;")
                .SetOuter(this)
                .AppendTo(progress);

            #endregion

            #region Heat range
            // Only the vertical position matters here; Update overwrites left and width on each
            // frame from the optimal zone.
            heatRange = new TexturedRect().SetSprite(mainAtlas["heat_optimal_loop"],
                SpriteSetMode.textureAndSize)
                .Style("bottom:0.1894sh;width:0.1sh;left:0.3sh;")
                .AppendTo(this) as TexturedRect;

            new TexturedRect().SetSprite(mainAtlas["heat_optimal_left"],
                SpriteSetMode.textureAndSize)
                .Style("right:100%;")
                .SetOuter()
                .AppendTo(heatRange);

            new TexturedRect().SetSprite(mainAtlas["heat_optimal_right"],
                SpriteSetMode.textureAndSize)
                .Style("left:100%;")
                .SetOuter()
                .AppendTo(heatRange);

            this.heatState = heatState;
            #endregion

            #region Zone splitters
            // The splitter positions must match the 0.25/0.5/0.75 thresholds in Update, which
            // hides each splitter once the progress colour passes it.
            gripZones = new TexturedRect[4];
            gripZones[0] = new TexturedRect().SetSprite(mainAtlas["heat_grid_splitter"],
                SpriteSetMode.textureAndSize)
                .Style("left:25%;top:0px;color:#fff3;")
                .AppendTo(gripGridLoop) as TexturedRect;

            gripZones[1] = new TexturedRect().SetSprite(mainAtlas["heat_grid_splitter"],
                SpriteSetMode.textureAndSize)
                .Style("left:50%;top:0px;color:#fff3;")
                .AppendTo(gripGridLoop) as TexturedRect;

            gripZones[2] = new TexturedRect().SetSprite(mainAtlas["heat_grid_splitter"],
                SpriteSetMode.textureAndSize)
                .Style("left:75%;top:0px;color:#fff3;")
                .AppendTo(gripGridLoop) as TexturedRect;

            // Starts at 0% in red; Update moves it to maximumProgress percent and gives it the
            // progress colour, so it marks the best value reached.
            gripZones[3] = new TexturedRect().SetSprite(mainAtlas["heat_grid_splitter"],
                SpriteSetMode.textureAndSize)
                .Style("left:0%;top:0px;color:#f00;")
                .AppendTo(gripGridLoop) as TexturedRect;
            #endregion
            #region Timer

            // The timer icon and label stay hidden until heatState.onReady shows them.
            timerIcon = new TexturedRect().SetSprite(mainAtlas["heat_timer_icon"],
                SpriteSetMode.textureAndSize)
                .Style("left:0.0618sh;top:0.0486sh;")
                .AppendTo(timerBg)
                .Hide() as TexturedRect;

            timerLabel = new Label(new Unit(0.10f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .MakeDynamic()
                .SetText("4.5с", false)
                .SetLineHeight(1)
                .SDF_SetThreshold(0.02f, 0.49f)
                .Style("width:0.1526sh;height:0.0871sh;left:0.112sh;top:0.0185sh;")
                .AppendTo(timerBg)
                .Hide() as Label;
            #endregion

            #region Throttle tute

            // The throttle button starts fully transparent (#0ff0) with overlay tint and stays
            // hidden until the prepare timer shows it.
            Element tuteThrottle = new TexturedRect().SetSprite(mainAtlas["throttle"],
                SpriteSetMode.textureAndSize)
                .Style("right:0.13sh;bottom:0.37sh;z-index:5;tint:overlay;color:#0ff0;")
                .AppendTo(this)
                .Hide() as TexturedRect;
            // A second copy of the sprite, drawn behind the button; while the button is pressed it
            // becomes a 20% white glow, enlarged by negative pixel correction, that follows the
            // finger.
            tuteThrottle.Append(new TexturedRect().SetSprite(mainAtlas["throttle"],
            SpriteSetMode.textureAndSize)
            .Style("top:0px;left:0px;z-index:-4;color:#fff0;")
            .SetOuter());

            tuteThrottle.OnFingerDown(delegate(Element s, Event e)
            {
                FingerTouchState fState = e.addParams as FingerTouchState;
                // Throttle is full while the finger is down and is reset to 0 in onEnded; there is
                // no partial value.
                heatState.throttle = 1f;
                tuteThrottle.firstChild
                    .StopAnimation()
                    .Animate(0.1f,
                        new Animations.Color(new Color(1, 1, 1, 0.2f)),
                        new Animations.PixrlCorrection(-LanteTra.UI.GUI.active.screenHeight * 0.03f));
                tuteThrottle
                    .StopAnimation()
                    .Animate(0.1f,
                        new Animations.Color(new Color(0, 1, 1, 0.2f)));

                // The button shrinks by 2 px on each side while it is pressed and is restored on
                // release.
                tuteThrottle.pixelSizeCorrect = new StyleRect(-2, -2, -2, -2, SUnit.pixel);

                // The guard returns early if the HUD or the glow child was removed before the
                // touch ended, since these callbacks belong to the touch and not to the element.
                fState.onEnded += (f) =>
                {
                    if (tuteThrottle == null || tuteThrottle.removed || tuteThrottle.firstChild == null)
                        return;
                    tuteThrottle
                        .StopAnimation()
                        .Animate(0.1f,
                            new Animations.Color(new Color(1, 1, 1, 0)));

                    tuteThrottle.firstChild
                        .StopAnimation()
                        .Animate(0.05f,
                            new Animations.Color(new Color(1, 1, 1, 0f)),
                            new Animations.PixrlCorrection(0f));


                    heatState.throttle = 0f;
                    tuteThrottle.pixelSizeCorrect = new StyleRect(0, 0, 0, 0, SUnit.pixel);
                };

                fState.onUpdate += (f) =>
                {
                    if (tuteThrottle == null || tuteThrottle.removed || tuteThrottle.firstChild == null)
                        return;
                    // The glow shifts by a tenth of the vector from the finger to the button
                    // centre. A finger 50 px right of the centre gives (-50) * 0.1, so the glow's
                    // left is set to -5 px.
                    Vector2 pixelIcon = (tuteThrottle.v2Position + tuteThrottle.v2Size * 0.5f - fState.position) * 0.1f;
                    tuteThrottle.firstChild.top = new Unit(pixelIcon.y);
                    tuteThrottle.firstChild.left = new Unit(pixelIcon.x);

                };
            });

            #endregion
            #region onComplited
            // onReady is assigned with =, replacing any earlier handler, while onComplited below
            // is added with +=.
            this.heatState.onReady = delegate ()
            {
                timerIcon.Show();
                timerLabel.Show();
                prepare.Remove();
            };

            this.heatState.onComplited += delegate (float result)
            {
                // 5 is at least 4, so UpdateGrisZone only removes the current zone label and shows
                // no new one; Update's switch has no case for 5, so no zone advances afterwards.
                currentGripZone = 5;
                UpdateGrisZone();
                tuteThrottle.Hide();
                string gc = null;
                // The rating text is picked by quarters of maximumProgress; for example 0.6 fails
                // the first two tests and passes the third. The text for 1 or more is the only one
                // that needs a full bar.
                if(this.heatState.maximumProgress < 0.25f)
                    gc = "ХОЛОДНАЯ РЕЗИНА";
                else if(this.heatState.maximumProgress < 0.5f)
                    gc = "НЕПЛОХОЙ ЗАЦЕП";
                else if(this.heatState.maximumProgress < 0.75f)
                    gc = "ХОРОШИЙ ПРОГРЕВ";
                else if(this.heatState.maximumProgress < 1f)
                    gc = "ОТЛИЧНЫЙ ОТЖИГ";
                else if(this.heatState.maximumProgress >= 1f)
                    gc = "БОГ ПРОГРЕВА!";

                // prepare is reused as the container for the rating labels, centred 0.27 sh from
                // the top.
                prepare = new Rect()
                    .Style("center:0px;top:0.27sh;width:10px;height:10px;")
                    .AppendTo(this)
                    .SetName("zoneStatus");

                Label l_back1 = new Label(new Unit(0.15f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .MakeDynamic()
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.02f, 0.49f)
                    .SetText(gc, false)
                    .SDF_Effect_Stroke(new Color(0.752f, 0.341f, 0), 0.4f, 0.1f)
                    .SetOuter()
                    .Style("width:1.1sh;height:0.12sh;center:0px;top:-0sh;color:#fe0;")
                    .AppendTo(prepare) as Label;
                // l_back2 is a larger, thicker-stroked and tilted copy of the same text. The
                // sequence below alternates it with l_back1 and resizes it to make the text pulse.
                Label l_back2 = new Label(new Unit(0.21f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .MakeDynamic()
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.02f, 0.49f)
                    .SetText(gc, false)
                    .SDF_Effect_Stroke(new Color(0.752f, 0.341f, 0), 0.4f, 0.3f)
                    .SetOuter()
                    .Style("width:1.1sh;height:0.12sh;center:-0.02px;top:-0.06sh;color:#fe01;")
                    .AppendTo(prepare)
                    .Hide() as Label;
                l_back2.rotationAngle = 5;

                // The steps run in order. Two pulses of the text come first, then the car is
                // detached and the camera fixed, then a full-screen overlay at z-index 50 fades to
                // black over 0.9 s. After a second pulse both labels are removed, and the last
                // step removes the HUD.
                new ActionSequence(15,true)
                    .Add(0.1f, delegate ()
                    {
                        l_back2.Show();
                    })
                    .Add(0.11f, delegate ()
                    {
                        l_back2.SetFontSize(new Unit(0.19f, SUnit.screenHeight))
                        .Style("center:0.02px;top:0.06sh").rotationAngle = -4;
                        l_back1.Hide();
                    })
                    .Add(0.13f, delegate ()
                    {
                        l_back2.SetFontSize(new Unit(0.26f, SUnit.screenHeight))
                        .Style("center:0.00px;top:-0.1sh;z-index:5;").Show().rotationAngle = 7;
                        
                    })
                    .Add(0.1f, delegate ()
                    {
                        l_back2.Hide();
                        l_back1.Show();
                    })
                    .Add(1f, delegate ()
                    {
                        // The car is detached and the camera fixed before the fade starts, so the
                        // burnout ends while the screen is still visible.
                        this.heatState.DetachCar();
                        camera.cametaFixed = true;
                    })
                    .Add(0.2f, delegate ()
                    {
                        l_back2.Show();
                        l_back1.Hide();
                        new TexturedRect()
                            .Style("width:100%;height:100%;color:#0000;z-index:50;")
                            .Animate(0.9f, new Animations.Color(Color.black))
                            .AppendTo(this);
                    })
                    .Add(0.11f, delegate ()
                    {
                        l_back2.SetFontSize(new Unit(0.19f, SUnit.screenHeight))
                        .Style("center:0.02px;top:0.06sh").rotationAngle = -4;
                    })
                    .Add(0.13f, delegate ()
                    {
                        l_back2.SetFontSize(new Unit(0.26f, SUnit.screenHeight))
                        .Style("center:0.00px;top:-0.1sh;z-index:5;").rotationAngle = 7;
                    })
                    .Add(0.1f, delegate ()
                    {
                        l_back2.Remove();
                        l_back1.Remove();
                    })
                    .Add(0.7f, delegate ()
                    {
                        // The HUD removes itself before race.EndHeating is called, so whatever the
                        // race shows next is not covered by the black overlay, which is a child of
                        // this HUD.
                        Remove();
                        race.EndHeating();
                    });
            };
            #endregion

            #region Prepare
            // After 1.4 s, once the grid and segment intro animations are near their end, the
            // throttle button appears and the start prompt is shown in prepare.
            new Timer(1.4f, delegate ()
                {
                    ready = true;
                    tuteThrottle.Show();
                    prepare = new Rect()
                        .Style("center:0px;top:0.35sh;width:10px;height:10px;")
                        .AppendTo(this)
                        .SetName("zoneStatus");
                    Label l_back1 = new Label(new Unit(0.15f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                        .SetLineHeight(1)
                        .SDF_SetThreshold(0.02f, 0.49f)
                        .SetText("ЖГИ !", false)
                        .SDF_Effect_Stroke(new Color(0.752f, 0.341f, 0), 0.4f, 0.1f)
                        .SetOuter()
                        .Style("width:1.1sh;height:0.12sh;center:0px;top:-0sh;color:#fe0;")
                        .AppendTo(prepare) as Label;
                    Label l_back2 = new Label(new Unit(0.21f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                        .SetLineHeight(1)
                        .SDF_SetThreshold(0.02f, 0.49f)
                        .SetText("ЖГИ !", false)
                        .SDF_Effect_Stroke(new Color(0.752f, 0.341f, 0), 0.4f, 0.3f)
                        .SetOuter()
                        .Style("width:1.1sh;height:0.12sh;center:-0.02px;top:-0.06sh;color:#fe01;")
                        .AppendTo(prepare)
                        .Hide() as Label;
                    l_back2.rotationAngle = 5;

                    // This is the same pulse as the rating sequence, but the last step removes
                    // l_back2 and leaves l_back1 on screen until onReady removes prepare.
                    new ActionSequence(4,true)
                    .Add(0.1f, delegate ()
                    {
                        l_back2.Show();
                    })
                    .Add(0.11f, delegate ()
                    {
                        l_back2.SetFontSize(new Unit(0.19f, SUnit.screenHeight))
                        .Style("center:0.02px;top:0.06sh").rotationAngle = -4;
                        l_back1.Hide();
                    })
                    .Add(0.13f, delegate ()
                    {
                        l_back2.SetFontSize(new Unit(0.26f, SUnit.screenHeight))
                        .Style("center:0.00px;top:-0.1sh;z-index:5;").Show().rotationAngle = 7;
                        
                    })
                    .Add(0.1f, delegate ()
                    {
                        l_back2.Remove();
                        l_back1.Show();
                    });
                }, "TireHeating.TireHeating", false);
            #endregion
        }

        /// <summary>
        /// Replaces the zone label with one for currentGripZone, or clears it for zone 4 and above.
        /// It is called by Update each time a zone is passed and once on completion.
        /// </summary>
        void UpdateGrisZone()
        {
            // The old label and its jitter sequence are removed first, so at most one zone label
            // and one sequence are alive at a time.
            if (gridZoneStatus != null)
            {
                gridZoneStatus.Remove();
                zondeSec.Remove();
                gridZoneStatus = null;
            }
            if (currentGripZone >= 4)
                return;
            gridZoneStatus = new Rect()
                .Style("center:0px;top:0.25sh;width:10px;height:10px;")
                .AppendTo(this)
                .SetName("zoneStatus");
            Label l_back = new Label(new Unit(0.07f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .MakeDynamic()
                .SetLineHeight(1)
                .SDF_SetThreshold(0.02f, 0.49f)
                .SDF_Effect_Stroke(Color.yellow, 0.4f, 0.1f)
                .SetOuter()
                .Style("width:1.1sh;height:0.12sh;center:0px;top:-0.06sh;color:#f70;")
                .AppendTo(gridZoneStatus) as Label;
            l_back.rotationAngle = -3;
            // Only zones 1 to 3 have text; zone 0 has no case and would leave the label empty, but
            // Update always increments before calling.
            switch (currentGripZone)
            {
                case 1:
                    {
                        l_back.SetText("Прогрев 25%", false);
                        break;
                    }
                case 2:
                    {
                        l_back.SetText("Прогрев 50%", false);
                        break;
                    }
                case 3:
                    {
                        l_back.SetText("Прогрев 75%", false);
                        break;
                    }
            }

            // Three random jitter steps shake the label's position, rotation, size and stroke; the
            // last step settles it at the centre with a fixed 0.12 sh size and a black stroke.
            zondeSec = new ActionSequence(3, true)
                    .Add(Random.Range(0.09f, 0.13f), delegate ()
                    {
                        l_back.center = new Unit(Random.Range(-0.05f, 0.05f), SUnit.screenHeight);
                        l_back.top = new Unit(Random.Range(-0.02f, 0.02f), SUnit.screenHeight);
                        l_back.rotationAngle = Random.Range(-6f, 6f);
                        l_back.SetFontSize(new Unit(Random.Range(-0.05f, 0.09f), SUnit.screenHeight))
                            .SDF_SetThreshold(0.01f, 0.6f).SDF_Effect_None();
                    })
                    .Add(Random.Range(0.17f, 0.25f), delegate ()
                    {
                        l_back.center = new Unit(Random.Range(-0.12f, 0.12f), SUnit.screenHeight);
                        l_back.top = new Unit(Random.Range(-0.03f, 0.03f), SUnit.screenHeight);
                        l_back.rotationAngle = Random.Range(-6f, 6f);
                        l_back.SetFontSize(new Unit(Random.Range(-0.07f, 0.15f), SUnit.screenHeight))
                            .SDF_SetThreshold(0.4f, 0.5f).SDF_Effect_Stroke(Color.gray, 0.5f, 0.1f);
                    })
                    .Add(Random.Range(0.09f, 0.13f), delegate ()
                    {
                        l_back.center = new Unit(0);
                        l_back.top = new Unit(Random.Range(-0.07f, -0.05f), SUnit.screenHeight);
                        l_back.rotationAngle = 0;
                        l_back.SetFontSize(new Unit(0.12f, SUnit.screenHeight))
                            .SDF_SetThreshold(0.02f, 0.5f).SDF_Effect_Stroke(Color.black, 0.4f, 0.2f);
                    });
        }

        /// <summary>
        /// Runs the per-frame layout: it places the optimal range, sizes the progress bar and
        /// maximum marker, updates the timer text, advances at most one grip zone, then repaints
        /// the ratio segments that changed.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // s is the share of the ratio held by one segment, 1/42 (about 0.0238).
            float s = 1f / ratioSectors.Length;
            // The optimal band is converted to segment counts, rounded to nearest. With
            // optimalZone 0.1 and optimalRation 0.5, the length is (int)(0.2 * 42 + 0.5) = 8 and
            // the start is (int)(0.4 * 42 + 0.5) = 17.
            int optimalZoneLength = (int)((heatState.optimalZone * 2) / s + 0.5f);
            int optimalZoneStart = (int)((heatState.optimalRation - heatState.optimalZone) / s + 0.5f);
            #region Ratio range
            // The range bar sits over the segment at optimalZoneStart, shifted right by a further
            // 0.0495 screen heights; its width is optimalZoneLength segments.
            heatRange.left = new Unit(segmentOffset + optimalZoneStart * segmentWidth + LanteTra.UI.GUI.active.screenHeight *0.0495f);
            heatRange.width = new Unit(optimalZoneLength * segmentWidth);
            #endregion
            #region Progress
            // A percent width relative to gripGridLoop, so a progress of 0.3 fills 30% of the
            // grid.
            progress.width = new Unit(100f * heatState.progress, SUnit.percent);
            gripZones[3].left = new Unit(100f * heatState.maximumProgress, SUnit.percent);
            #endregion
            #region GripZone
            // Shown with one decimal. Below 2 s the label and icon turn red, and this code never
            // sets them back.
            timerLabel.SetText(string.Format("{0:f1}с", heatState.timeLast), false);
            if (heatState.timeLast < 2f)
            {
                timerLabel.color = new Color(1f, 0.5f, 0.5f);
                timerIcon.color = new Color(1f, 0.5f, 0.5f);
            }

            // Each branch compares maximumProgress with the next quarter. It sets the progress
            // colour on the bar, both end caps and the marker, hides the splitter just passed and
            // shows the new zone label. Only one zone advances per Update, so a jump from 0.2 to
            // 0.8 takes three frames, and each frame restarts the label.
            switch (currentGripZone)
            {
                case 0:
                    if (heatState.maximumProgress >= 0.25f)
                    {
                        progress.color = new Color(1f, 0.5f, 0f);
                        progress.firstChild.color = new Color(1f, 0.5f, 0f);
                        progress.firstChild.nextElement.color = new Color(1f, 0.5f, 0f);
                        gripZones[3].color = progress.color;
                        gripZones[0].Hide();
                        currentGripZone++;
                        UpdateGrisZone();
                    }
                    break;
                case 1:
                    if (heatState.maximumProgress >= 0.5f)
                    {
                        progress.color = new Color(1f, 1f, 0f);
                        progress.firstChild.color = new Color(1f, 1f, 0f);
                        progress.firstChild.nextElement.color = new Color(1f, 1f, 0f);
                        gripZones[3].color = progress.color;
                        gripZones[1].Hide();
                        currentGripZone++;
                        UpdateGrisZone();
                    }
                    break;
                case 2:
                    if (heatState.maximumProgress >= 0.75f)
                    {
                        progress.color = new Color(0f, 1f, 0f);
                        progress.firstChild.color = new Color(0f, 1f, 0f);
                        progress.firstChild.nextElement.color = new Color(0f, 1f, 0f);
                        gripZones[3].color = progress.color;
                        gripZones[2].Hide();
                        currentGripZone++;
                        UpdateGrisZone();
                    }
                    break;
                case 3:
                    if (heatState.maximumProgress >= 1f)
                    {
                        progress.color = new Color(1f, 1f, 1f);
                        progress.firstChild.color = new Color(1f, 1f, 1f);
                        progress.firstChild.nextElement.color = new Color(1f, 1f, 1f);
                        // At 100% no splitter is hidden, because only three splitters exist.
                        gripZones[3].color = progress.color;

                        currentGripZone++;
                        UpdateGrisZone();
                    }
                    break;
            }
            #endregion
            #region Ratio
            for (int i = 0; i < ratioSectors.Length; i++)
            {
                // t is the fill threshold of segment i; with currentRatio 0.5, segment 20 needs
                // 21/42 = 0.5 and is filled, so segments 0 to 20 are lit.
                float t = (i + 1) * s;
                SegmentState isActive = (heatState.currentRatio >= t) ?
                    SegmentState.active : SegmentState.empty;

                // Both bounds are inclusive, so optimalZoneLength + 1 segments get the optimal
                // colour; with the example above these are segments 17 to 25.
                if (i >= optimalZoneStart && i <= (optimalZoneStart + optimalZoneLength))
                {
                    if (isActive == SegmentState.active)
                        isActive = SegmentState.activeOptimal;
                    else
                        isActive = SegmentState.emptyOptimal;
                }

                // A segment is repainted only when its state changes, except that while
                // heatState.ready is false every segment is repainted on every Update.
                if (segmentsState[i] != isActive || !heatState.ready)
                {
                    segmentsState[i] = isActive;

                    switch (isActive)
                    {
                        case SegmentState.active:
                            {
                                ratioSectors[i].color = new Color(1f, 1f, 1f);
                                break;
                            }
                        case SegmentState.empty:
                            {
                                ratioSectors[i].color = new Color(0.0823f, 0.0823f, 0.0823f);
                                break;
                            }
                        case SegmentState.activeOptimal:
                            {
                                ratioSectors[i].color = new Color(0.521f, 0.701f, 0.274f);
                                break;
                            }
                        case SegmentState.emptyOptimal:
                            {
                                // Multiplying a Unity Color by a float scales alpha too, so empty
                                // optimal segments are drawn at 0.6 alpha as well as darker.
                                ratioSectors[i].color = new Color(0.266f, 0.356f, 0.141f) * 0.6f;
                                break;
                            }
                    }
                }
                #endregion
            }
        }
    }
}
