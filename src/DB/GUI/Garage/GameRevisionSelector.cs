/*
 * Shows a full-screen popup that compares the local save with a conflicting cloud save and lets
 * the player keep one. The constructor freezes the 3D view into a screenshot backdrop, pushes a
 * GUI root and an escape action, and locks a temporary atlas. It then lays out two columns: the
 * local one reads Statistics and PlayerState, and the cloud one reads the save's JSON. Choosing
 * local saves, reports false through the callback and removes the popup, and Remove undoes the
 * constructor's setup. Choosing cloud writes the cloud data and reloads the scene; it never calls
 * the callback or Remove.
 */
using DB.Progress;
using LanteTra;
using LanteTra.Common;
using LanteTra.UI;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DB.GUI.Garage
{
    public class GameRevisionSelector : TexturedRect
    {
        /// <summary>
        /// Held so Remove can resume the rendering that the constructor stopped.
        /// </summary>
        Camera3D camera = null;

        TileTextureRect container;
        Atlas atlas;

        /// <summary>
        /// Feeds the cloud column and supplies the revision and game data that the two selection
        /// handlers use.
        /// </summary>
        CloudSaveMetaData cloudGameData;

        /// <summary>
        /// Called only from SelectLocal, always with false.
        /// </summary>
        Action<bool> gameSelected;

        public GameRevisionSelector( CloudSaveMetaData cloudGameData, Action<bool> gameSelected )
        {
            // Paired with PopRoot in Remove, so anything appended to the root from here on belongs
            // to this popup's root.
            LanteTra.UI.GUI.active.PushRoot();

            this.gameSelected = gameSelected;

            // Paired with UnlockTemporary("popup") in Remove; the name passed there must match
            // this one.
            atlas = Atlas.LockTemporary( "texture/gui/atlas/popup/", "popup" );

            this.cloudGameData = cloudGameData;

            camera = LanteTra.Environment.current.GetCamera();
            // Paired with PopEscapeAction in Remove.
            LanteTra.Environment.current.PushEscapeAction( EscapeAction );

            // The captured frame becomes this rect's texture, so the scene stays visible while the
            // camera is idle; ContinueRendering in Remove restarts it.
            var rt = camera.CaptureScreenAndStopRendering();

            SetTexture( rt ).Style( "width:100%;height:100%;pixel-correction:1;" ).AppendToRoot();

            var sharedAtlas = Atlas.Get( "shared" );
            var screenSprite = sharedAtlas[ "screen.shader" ];
            // Tiled overlay drawn above the screenshot at z-index 10.
            this.container = new TileTextureRect().SetTexture( screenSprite.texture, screenSprite.uv, new Vector2( 100f, 70f ), Vector2.zero ).Style( "width:100%;height:100%;z-index:10;" ).AppendTo( this ) as TileTextureRect;

            var wrapper = new LanteTra.UI.Rect().Style( "width:1.28sh;height:100%;color:#fff2;center:0px;pixel-correction:0.04,0,0.04,0#sh;" ).AppendTo( container );

            var line = new StretchHorizontal( new ScreenHeight( 0.0657f ) ).SetSprite( atlas[ "header.line" ], new Unit( 50f ) ).Style( "width:100%;height:0.0039sh;" ).AppendTo( wrapper );

            var title = new TexturedRect().SetSprite( atlas["header.title"], SpriteSetMode.textureAndSize ).Style("width:0.9342sh;height:0.0842sh;").AppendTo(wrapper);

            new TexturedRect().SetSprite(atlas["cloud.icon"], SpriteSetMode.textureAndSize).Style("left:0.03sh;middle:0px;").AppendTo(title);

            new Label( new ScreenHeight( 0.06f ), TextAlign.left, TextVAlign.top, null ).SetText( Localization.GetString("popup.cloudsave.conflict.title") ).SDF_Effect_Stroke( Color.black, 0.2f, 0.8f ).SetColorFilling( Color.white, new Color( 0.55f, 0.75f, 0.98f ), FontColorFilling.verticalGradient ).SDF_SetThreshold( 0.04f, 0.5f ).Style( "width:100%;height:0.07sh;top:0.002sh;left:0.14sh;z-index:20;" ).AppendTo( wrapper );

            // The top pixel correction of 0.0842sh equals the title's height, so the panel starts
            // directly below the header.
            var panel = new Panel( new ScreenHeight( 0.0092f ) ).SetSprite( atlas[ "cloud.panel" ], new LanteTra.UI.Unit( 7f ) ).Style( "width:100%;height:100%;pixel-correction:0.0842,0,0,0#sh;" ).AppendTo( wrapper );

            // Thin centred divider between the local and cloud halves; no sprite is set on it.
            var vSplitter = new TexturedRect().Style( "width:0.0026sh;height:100%;center:0px;" ).AppendTo( panel );

            // Local
            new Label(new ScreenHeight(0.05f), TextAlign.center, TextVAlign.top, null).SetText(Localization.GetString("popup.cloudsave.conflict.version.local")).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.02sh;left:0px;").AppendTo(panel);

            new Label(new ScreenHeight(0.04f), TextAlign.left, TextVAlign.top, null).SetText(Localization.GetString("popup.cloudsave.conflict.inGameTime") ).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.112sh;left:0.04sh;color:#aaa;").AppendTo(panel);
            // Local play time in seconds from Statistics, formatted by GetGameTimeString.
            new Label(new ScreenHeight(0.06f), TextAlign.left, TextVAlign.top, null).SetText(GetGameTimeString(Statistics.ingameTime)).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.156sh;left:0.04sh;color:#fff;").AppendTo(panel);

            new Label(new ScreenHeight(0.04f), TextAlign.left, TextVAlign.top, null).SetText(Localization.GetString( "popup.cloudsave.conflict.money" ) ).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.262sh;left:0.04sh;color:#aaa;").AppendTo(panel);

            new TexturedRect().SetSprite(sharedAtlas[ "icon.silver.45" ], SpriteSetMode.textureAndSize).Style("left:0.04sh;top:0.33sh;").AppendTo(panel);
            // Both currency values use the "N" format with Helpers.numberFormat, so the local and
            // cloud columns group digits the same way.
            new Label(new ScreenHeight(0.06f), TextAlign.left, TextVAlign.top, null).SetText(PlayerState.silver.ToString("N",Helpers.numberFormat)).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.06sh;top:0.32sh;left:0.12sh;color:#fff;").AppendTo(panel);

            new TexturedRect().SetSprite(sharedAtlas[ "icon.gold.45" ], SpriteSetMode.textureAndSize).Style("left:0.04sh;top:0.40sh;").AppendTo(panel);
            new Label(new ScreenHeight(0.06f), TextAlign.left, TextVAlign.top, null).SetText(PlayerState.gold.ToString("N", Helpers.numberFormat)).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.06sh;top:0.39sh;left:0.12sh;color:#fff;").AppendTo(panel);


            // Select local
            var localButton = new SevisionSelectorButton(Localization.GetString("popup.cloudsave.conflict.select.local"), SelectLocal).Style("bottom:0.03sh;center:-0.32sh;").AppendTo(panel);

            // Save data
            Dictionary<string, object> player = cloudGameData.json.GetJSON("player");
            // Both dictionaries come from the cloud save's JSON; "player" supplies the currency
            // values and "metadata" supplies the device name.
            Dictionary<string, object> metadata = cloudGameData.json.GetJSON("metadata");

            // Cloud

            new Label(new ScreenHeight(0.05f), TextAlign.center, TextVAlign.top, null).SetText(Localization.GetString("popup.cloudsave.conflict.version.cloud")).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.02sh;left:50%;").AppendTo(panel);

            new Label(new ScreenHeight(0.04f), TextAlign.left, TextVAlign.top, null).SetText(Localization.GetString("popup.cloudsave.conflict.inGameTime")).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.112sh;left:0.68sh;color:#aaa;").AppendTo(panel);
            // Cloud entries sit 0.64sh to the right of their local counterparts (0.04sh becomes
            // 0.68sh, and 0.12sh becomes 0.76sh), which is half of the 1.28sh wrapper width.
            new Label(new ScreenHeight(0.06f), TextAlign.left, TextVAlign.top, null).SetText(GetGameTimeString(cloudGameData.inGameTime)).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.156sh;left:0.68sh;color:#fff;").AppendTo(panel);

            new Label(new ScreenHeight(0.04f), TextAlign.left, TextVAlign.top, null).SetText(Localization.GetString("popup.cloudsave.conflict.money")).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.262sh;left:0.68sh;color:#aaa;").AppendTo(panel);

            new TexturedRect().SetSprite(sharedAtlas["icon.silver.45"], SpriteSetMode.textureAndSize).Style("left:0.68sh;top:0.33sh;").AppendTo(panel);
            new Label(new ScreenHeight(0.06f), TextAlign.left, TextVAlign.top, null).SetText( player.GetInt( "silver" ).ToString( "N", Helpers.numberFormat ) ).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.06sh;top:0.32sh;left:0.76sh;color:#fff;").AppendTo(panel);

            new TexturedRect().SetSprite(sharedAtlas["icon.gold.45"], SpriteSetMode.textureAndSize).Style("left:0.68sh;top:0.40sh;").AppendTo(panel);
            new Label(new ScreenHeight(0.06f), TextAlign.left, TextVAlign.top, null).SetText( player.GetInt( "gold" ).ToString( "N", Helpers.numberFormat ) ).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.06sh;top:0.39sh;left:0.76sh;color:#fff;").AppendTo(panel);

            new Label(new ScreenHeight(0.045f), TextAlign.center, TextVAlign.top, null).SetText(Localization.GetString("popup.cloudsave.conflict.savedBy")).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.49sh;left:50%;color:#777;").AppendTo(panel);
            new Label(new ScreenHeight(0.045f), TextAlign.center, TextVAlign.top, null).SetText(cloudGameData.date.ToString()).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.535sh;left:50%;color:#777;").AppendTo(panel);
            // The device name is read from metadata.cloudSave and falls back to "???" when it is
            // missing; it is unescaped before display.
            new Label(new ScreenHeight(0.045f), TextAlign.center, TextVAlign.top, null).SetText( GameProgress.UnescapeString(metadata.GetJSON("cloudSave").GetString("device", "???"))).SDF_SetThreshold(0.08f, 0.5f).Style("width:50%;height:0.07sh;top:0.58sh;left:50%;color:#777;").AppendTo(panel);

            // The buttons are centred at plus and minus 0.32sh, a quarter of the wrapper width, so
            // each one sits under its own column.
            var cloudButton = new SevisionSelectorButton(Localization.GetString("popup.cloudsave.conflict.select.cloud"), SelectCloud).Style("bottom:0.03sh;center:0.32sh;").AppendTo(panel);
        }

        /// <summary>
        /// Keeps the local progress but stores the cloud save's revision as its root revision
        /// before saving. The callback then receives false, and Remove tears the popup down.
        /// </summary>
        void SelectLocal()
        {
            DB.Progress.MetaData.GameMetaData.cloudSave.rootRevision = cloudGameData.revision;
            GameProgress.Save();

            gameSelected( false );

            Remove();
        }

        /// <summary>
        /// Writes the cloud game data as the current progress, then waits until after the current
        /// update to prepare a restart. Once preparation completes it loads scene index 1. The
        /// popup is left in place and the callback is not called.
        /// </summary>
        void SelectCloud()
        {
            GameProgress.EncodeAndSave(cloudGameData.gameData);

            LanteTra.Application.ExecuteAfterUpdate(delegate
            {
                LanteTra.Application.PrepareToRestert(delegate
                {
                    Debug.Log("Prepared To restart");
                    UnityEngine.SceneManagement.SceneManager.LoadScene(1);
                });
            });
        }

        /// <summary>
        /// Converts seconds into days, hours and minutes and drops any leftover seconds. For
        /// example, 90061 gives 1 day with 3661 left over, which is 1 hour and 1 minute, so the
        /// result is "1 D  01 h  01 m". The day part appears only when it is above zero, so 3599
        /// gives "00 h  59 m".
        /// </summary>
        string GetGameTimeString(int time)
        {
            int dayCount = time / 86400;
            int remainder = time % 86400;

            int hoursCount = remainder / 3600;
            remainder = remainder % 3600;

            int minutesCount = remainder / 60;

            StringBuilder sb = new StringBuilder(50);

            if (dayCount > 0)
            {
                sb.Append(dayCount).Append(" D  ");
            }

            sb.Append(hoursCount.ToString("00")).Append(" h  ").Append(minutesCount.ToString("00")).Append(" m");

            return sb.ToString();
        }

        /// <summary>
        /// Registered as the escape action in the constructor; it returns false on every call.
        /// </summary>
        bool EscapeAction()
        {
            return false;
        }

        /// <summary>
        /// Releases what the constructor acquired: the temporary atlas, the escape action and the
        /// GUI root, and finally resumes the camera.
        /// </summary>
        public override void Remove()
        {
            base.Remove();

            Atlas.UnlockTemporary( "popup" );

            LanteTra.Environment.current.PopEscapeAction();

            LanteTra.UI.GUI.active.PopRoot();
            camera.ContinueRendering();
        }
    }
}
