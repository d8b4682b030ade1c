/*
 * Builds the property map screen: a full-screen background, an icon layer above it, and five icons
 * for the first five entries of Immovable.list placed at fixed positions. The static atlas is
 * locked in the constructor and unloaded in Remove. Activation selects the first icon.
 * SetImmovable replaces the right menu with the one the chosen immovable builds.
 */
using UnityEngine;
using System.Collections.Generic;

using LanteTra;
using DB.Immovables;
using LanteTra.UI;
using DB.GUI.Cameras;
using Action = System.Action;
using DB.Activty;

using DB.Events;
using DB.Environments;


namespace DB.GUI.Controllers
{
    public class ImmovableGUI : LanteTra.UI.GUI
    {
        Environments.Immovable mapEnvironment;

        TopBar topBar;

        Element iconHolder;

        DB.GUI.Immovables.RightMenu rightMenu;

        public static Atlas atlas;

        DB.GUI.Immovables.Botton[] icons;

        public ImmovableGUI(Environments.Immovable environment)
            : base(environment)
        {
            mapEnvironment = environment;
            topBar = new TopBar(environment, false);

            Element mapBack = new TexturedRect()
                .SetTexture(Resources.Load("mapBack") as Texture2D)
               .Style("width:100%;height:100%;z-index:0;")
               .AppendToRoot();

            iconHolder = new LanteTra.UI.Rect()
                .Style("width:100%;height:100%;z-index:1;")
                .AppendToRoot();

            atlas = Atlas.LockTemporary("texture/gui/atlas/immovable/", "immovable");
            // The positions are in screen-height units, and entry i belongs to Immovable.list[i].
            // For example, icon 2 sits at left 0.48sh, top 0.48sh.
            Vector2[] iconPlacement = new Vector2[5]{
                new Vector2(0.18f,0.26f),
                new Vector2(0.753f,0.18f),
                new Vector2(0.48f,0.48f),
                new Vector2(0.2f,0.7f),
                new Vector2(0.87f,0.66f)                
            };

            icons = new DB.GUI.Immovables.Botton[5];

            // This loop needs Immovable.list to hold at least five entries.
            for (int i = 0; i < 5; i++)
            {

                DB.Immovables.Immovable immovable = DB.Immovables.Immovable.list[i];
                DB.GUI.Immovables.Botton icon  =  new DB.GUI.Immovables.Botton(immovable);
                icon.AppendTo(iconHolder);
                Vector2 position = iconPlacement[i];
                icon.left = new Unit(position.x, SUnit.screenHeight);
                icon.top = new Unit(position.y, SUnit.screenHeight);

                icons[i] = icon;
            }
        }

        public override void Activation()
        {

            base.Activation();
            icons[0].Select();

        }

        public void SetImmovable(DB.Immovables.Immovable immovable)
        {

            // The previous menu is removed first, so only one menu is ever attached to the icon
            // layer.
            if (rightMenu != null)
            {
                rightMenu.Remove();

            }

            rightMenu = immovable.ShowMenu();
            rightMenu.AppendTo(iconHolder);



        }

        public override void Remove()
        {
            // The menu is detached before the base removal, and the atlas is unloaded last, after
            // every element has been removed.
            if (rightMenu != null)
            {
                rightMenu.Remove();
                rightMenu = null;
            }
            base.Remove();
            atlas.Unload();
        }
    }

}
