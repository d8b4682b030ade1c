/*
 * Shows a dark top bar with the selected car's five scores in ParamSlot tiles and a title naming
 * the chosen upgrade. It subscribes to MenuTuningTree.current.onElementSelect, so each selection
 * sets the title. It then either previews the scores the car would get with that upgrade or clears
 * the preview when the upgrade is already installed. UpdateScores reloads the baselines after an
 * install and drops any preview.
 */
using System;
using DB;
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using Color = UnityEngine.Color;

namespace DB.GUI.Garage.Tuning
{
    public class TopMenu : TexturedRect
    {
        CarScores currentCarScores;
        ParamSlot[] slots;
        Label titleLabel;

        public TopMenu(MenuTuningTree parent)
        {
            Style("width:100%;height:0.2101sh;color:#000d;z-index:15;").AppendTo(parent.container);

            Element paramGroup = new Rect().Style("width:1.25sh;height:0.0960sh;center:0px;top:0.10sh;").AppendTo(this);
            Atlas atlas = MenuTuningTree.textureAtlas;

            // Five tiles are placed 0.25 screen heights apart inside the 1.25-screen-height group,
            // so tile 4 starts at 1.0sh.
            slots = new ParamSlot[5];

            for (int i = 0; i < slots.Length; i++)
            {
                var slot = new ParamSlot();
                slot.AppendTo(paramGroup).left = new Unit(i * 0.25f, SUnit.screenHeight);
                slots[i] = slot;
            }

            // This class uses GetCarScores(0) as the current baseline everywhere.
            currentCarScores = Car.selected.GetCarScores(0);

            slots[0].SetIcon("params.power").SetCurrentValue(currentCarScores.power).SetParamName(Localization.GetString("car.spec.power"));
            slots[1].SetIcon("params.acceleration").SetCurrentValue(currentCarScores.acceleration).SetParamName(Localization.GetString("car.spec.accel"));
            slots[2].SetIcon("params.velocity").SetCurrentValue(currentCarScores.speed).SetParamName(Localization.GetString("car.spec.speed"));
            slots[3].SetIcon("params.grip").SetCurrentValue(currentCarScores.grip).SetParamName(Localization.GetString("car.spec.grip"));
            // Transmission time is marked inverted, so a rise shows red and a drop shows green.
            slots[4].SetIcon("params.gbx").SetCurrentValue(currentCarScores.transmissionTime).SetParamName(Localization.GetString("car.spec.gbx")).SetInvertPositive();

            titleLabel = new Label(new Unit(0.055f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null)
                .SetText(string.Empty)
                .Style("top:0.01sh;center:0px;width:0.7sh;")
                .AppendTo(this) as Label;


            // Requires MenuTuningTree.current to be the owning menu, which its constructor sets
            // before it creates TopMenu.
            MenuTuningTree.current.onElementSelect += SetUpgrade;
        }

        public void UpdateScores()
        {
            currentCarScores = Car.selected.GetCarScores(0);

            slots[0].SetCurrentValue(currentCarScores.power);
            slots[1].SetCurrentValue(currentCarScores.acceleration);
            slots[2].SetCurrentValue(currentCarScores.speed);
            slots[3].SetCurrentValue(currentCarScores.grip);
            slots[4].SetCurrentValue(currentCarScores.transmissionTime);

            // Resetting after the new baselines are set fades the names back in and turns white
            // any values a preview had recoloured.
            slots[0].ResetPreview();
            slots[1].ResetPreview(); 
            slots[2].ResetPreview();
            slots[3].ResetPreview();
            slots[4].ResetPreview();

        }

        public void SetUpgrade(UpgradeDesc upgrade)
        {
            titleLabel.SetText(Localization.GetString("upgrade.name." + upgrade.name).ToUpper(), false);

            // An installed upgrade has nothing left to preview, so -1 is passed to clear the
            // tiles.
            if (Car.selected.GetUpgradeState(upgrade.id))
            {
                PreviewUpdateScore(-1);
            }
            else
            {
                PreviewUpdateScore(upgrade.id);
            }
        }

        public void PreviewUpdateScore(int upgradeID)
        {
            // -1 is the sentinel for clearing; any other id asks the car for its scores with that
            // upgrade and compares each slot against its baseline.
            if (upgradeID == -1)
            {
                slots[0].ResetPreview();
                slots[1].ResetPreview();
                slots[2].ResetPreview();
                slots[3].ResetPreview();
                slots[4].ResetPreview();
            }
            else
            {
                CarScores carScore = Car.selected.GetCarScores(upgradeID);

                slots[0].SetPreviewValue(carScore.power);
                slots[1].SetPreviewValue(carScore.acceleration);
                slots[2].SetPreviewValue(carScore.speed);
                slots[3].SetPreviewValue(carScore.grip);
                slots[4].SetPreviewValue(carScore.transmissionTime);
            }
        }
    }
}
