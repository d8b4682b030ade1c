/*
 * Runs the tuning screen: it owns the icon tree, the top score bar and the bottom panel, and
 * routes upgrade selection between them. The constructor locks the two atlases into static fields
 * and sets the static current before it builds the children, because the children read those
 * statics and TopMenu subscribes through current. SelectUpgrade raises onElementSelect, and
 * UpgradeInstalled refreshes all three parts. Remove tears down the parts, then releases the
 * atlases and the icon bundles the constructor loaded.
 */
using System;
using DB.Cars;
using DB.GUI.Controllers;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using DSDK = LanteTra;

namespace DB.GUI.Garage.Tuning
{
    public class MenuTuningTree : Menu
    {
        public static Atlas textureAtlas;
        public static Atlas iconsAtlas;

        public BottomMenu bottomMenu { get; protected set; }
        public IconHolder iconHolder { get; protected set; }

        TopMenu topMenu;

        /// <summary>
        /// Points at the latest constructed menu; TopMenu subscribes to its event through this
        /// field.
        /// </summary>
        public static MenuTuningTree current;

        public MenuTuningTree(DSDK.Environment environment, int partition) : base(environment)
        {
            textureAtlas = Atlas.LockTemporary("texture/gui/atlas/tuning/", "tuning");
            iconsAtlas = Atlas.LockTemporary("texture/gui/atlas/tuningIcons/", "tuningIcons");

            current = this;

            iconHolder = new IconHolder(this);
            topMenu = new TopMenu(this);
            bottomMenu = new BottomMenu(this);
            LanteTra.BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small", null, false);
            LanteTra.BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big", null, false);
        }

        public override void Activation(Action onComplited)
        {
            base.Activation(onComplited);
            // The middle part of the garage top bar stays hidden while this menu is active and
            // comes back on deactivation.
            OwnerGarage.current.topBar.HideMiddle();
        }

        public override void Deactivation(Action onComplited)
        {
            base.Deactivation(onComplited);
            OwnerGarage.current.topBar.ShowMiddle();
        }

        public event Action<UpgradeDesc> onElementSelect;

        public void SelectUpgrade(int id)
        {
            // Looks up the description on the selected car's prefab; the event is skipped when
            // nobody has subscribed.
            UpgradeDesc upgradeDesc = Car.selected.prefab.GetUpgrade(id);

            if (onElementSelect != null)
            {
                onElementSelect(upgradeDesc);
            }
        }

        public void UpgradeInstalled(int id)
        {
            iconHolder.UpgradeInstalled(id);
            topMenu.UpdateScores();

            UpgradeDesc upgradeDesc = Car.selected.prefab.GetUpgrade(id);
            bottomMenu.SetUpgrade(upgradeDesc);
        }

        public override void Remove()
        {
            iconHolder.Remove();
            topMenu.Remove();
            bottomMenu.Remove();
            base.Remove();

            Atlas.UnlockTemporary("tuning");
            Atlas.UnlockTemporary("tuningIcons");
            LanteTra.BundleManager.UnloadBundle("icon_small");
            LanteTra.BundleManager.UnloadBundle("icon_big");
        }
    }
}
