/*
 * Builds the small main-menu settings tile: a config background sprite, a dark status bar at the
 * bottom holding the localized title, and the config icon at its sprite's native size, placed
 * slightly above centre.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra;


using System.Xml.Serialization;

namespace DB.GUI.MainMenu.Tiles.Settinings
{
    public class MainTile : Tile
    {
 
        public MainTile()
            : base(Tile.TileSize.small)
        {
            back.SetSprite(atlas["tile.back.config"], SpriteSetMode.textureOnly);

            // Статус-бар
            Element statusBar = new TexturedRect().
                Style("width:100%;height:0.0697sh;bottom:0px;color:#000c;").
                AppendTo(back);

            Element title = new Label(new ScreenHeight(0.046f), TextAlign.center, TextVAlign.top)
                .SetText(Localization.GetString("mainMenu.settings.tile.title"))
                .Style("width:100%;top:0.005sh;")
                .AppendTo(statusBar);

            //Иконка

            Element icon = new TexturedRect()
                .SetSprite(atlas["icon.config"], SpriteSetMode.textureAndSize)
                .Style("center:0.006sh;middle:-0.028sh;")
                .AppendTo(back);
        }


    }
}
