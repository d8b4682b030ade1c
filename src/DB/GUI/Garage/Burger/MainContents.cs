/*
 * Builds the root page of the garage burger menu. A dark header shows the local player's avatar,
 * name, id and a tappable Logout label. Below it is a column of menu items, each of which pushes a
 * sub-page onto the BurgerMenu or runs an action. The rate entry is shown only while the game has
 * not been rated, and a testing entry is shown only in testing builds. The page ends with a close
 * button and the application version label. Logout and language changes both end in a prepared
 * restart.
 */
using System;

using DB.Progress;
using DB.Cars;

using LanteTra;
using LanteTra.Develop;
using LanteTra.UI;
using LanteTra.UI.Advanced;


using UnityEngine;

namespace DB.GUI.Garage.Burger
{
    public class MainContents : ContentHolder
    {
        public MainContents( BurgerMenu menu ) : base( menu )
        {
            // The header's z-index of 1 keeps it drawn above the menu items that start just below
            // it.
            var header = (Element)( new TexturedRect()
                                    .Style( "width:100%;height:0.164sh;z-index:1;color:#0b0c0e;" )
                                    .AppendTo( this ) );

            var avatar = new TexturedRect().SetTexture( Social_Controller.localPlayerAvatar ).Style( "width:0.09sh;height:0.09sh;left:0.0144sh;top:0.0157sh;" ).AppendTo( header );

            var name = new Label( height: 0.04f.screenHeight() ).SetText( Social_Controller.localUser.userName ).SDF_SetThreshold( 0.1f, 0.5f )
                                .Style( "width:0.2447sh;height:0.05sh;left:0.1118sh;top:0.0197sh;color:#6dcff6;" ).AppendTo( header );

            var id = new Label( height: 0.035f.screenHeight() ).SetText( Social_Controller.localUser.id ).SDF_SetThreshold( 0.1f, 0.5f )
                                .Style( "width:0.2447sh;height:0.05sh;left:0.1118sh;top:0.055sh;color:#888888;" ).AppendTo( header );

            var clogout = new Label( 0.04f.screenHeight(), TextAlign.right ).SetText( "Logout" ).SDF_SetThreshold( 0.1f, 0.5f )
                                .OnTap( ( Element s, LanteTra.UI.Event e ) =>
                                {
                                    Logout();
                                } )
                                .Style( "width:0.2447sh;height:0.05sh;left:0.1118sh;top:0.080sh;color:#8888ff;" ).AppendTo( header );

            // Item rows start at 0.165 screen heights, just under the 0.164sh header, and are
            // spaced 0.082sh apart.
            var top = 0.165f; var stride = 0.082f;

            var items = new System.Collections.Generic.List<MenuItem>();

            items.Add( new MenuItem( Localization.GetString( "garage.burger.config" ), () => { menu.PushContent( new ConfigContent( menu ) ); } ) );
            // The language picker opens on its own rather than being pushed into the menu; its
            // callback prepares a restart.
            items.Add( new MenuItem( Localization.GetString( "garage.burger.language" ), () => { new LanguageSelect( LanguageSelected, true ); } ) );
            items.Add( new MenuItem( Localization.GetString( "garage.burger.cash" ), () => { menu.PushContent( new CashingContent( menu ) ); } ) );
            // The factory is used rather than a direct constructor, so the menu receives the
            // concrete cloud page.
            items.Add( new MenuItem( Localization.GetString( "garage.burger.synch" ), () => { menu.PushContent( CloudSaveContent.Create( menu ) ); } ) );
            // The rate entry is hidden once the stored rating state is rated.
            if( DB.Progress.MetaData.GameMetaData.rateGame.state != DB.Progress.MetaData.RateState.rated )
                items.Add( new MenuItem( Localization.GetString( "garage.burger.rate" ), () => { RateIt(); } ) );
            if( LanteTra.Application.isTesting )
            {
                items.Add( new MenuItem( "Тестирование", () => { menu.PushContent( new Testing( menu ) ); } ) );
            }


            // Positions are based on list order, so a hidden entry does not leave a gap. For
            // example, the fourth item sits at 0.165 + 3 × 0.082 = 0.411sh.
            for( int i = 0; i < items.Count; i++ )
            {
                var item = items[i];
                item.AppendTo( this );
                item.top = new Unit( i * stride + top, SUnit.screenHeight );
                // Every row except the first gets a splitter, giving dividers only between rows.
                if( i != 0 )
                {
                    item.CreateSplitter();
                }
            }

            new CloseButton().Style( "center:0px;bottom:0.0907sh;" ).AppendTo( this );

            new Label( 0.035f.screenHeight(), TextAlign.center ).SetText( "v " + UnityEngine.Application.version.ToString() ).SDF_SetThreshold( 0.1f, 0.5f )
                                .Style( "width:100%;height:0.05sh;bottom:0.02sh;color:#6dcff6;" ).AppendTo( this );
        }

        /// <summary>
        /// Reports the logout as a warning, logs the profile out, then prepares an application
        /// restart with an empty completion callback.
        /// </summary>
        private void Logout()
        {
            DevTools.Report( "Logout ", string.Empty, LanteTra.Develop.ReportLevel.warning );
            ProfileMeneger.Logout();
            LanteTra.Application.PrepareToRestert( ()=> { } );
        }

        /// <summary>
        /// The chosen language is not read here; the handler only prepares a restart.
        /// </summary>
        private void LanguageSelected( string language )
        {
            LanteTra.Application.PrepareToRestert( () => { } );
        }

        /// <summary>
        /// Opens the Android market page for this app's bundle identifier.
        /// </summary>
        private void RateIt()
        {
            UnityEngine.Application.OpenURL( "market://details?id=" + UnityEngine.Application.bundleIdentifier );
        }

        /// <summary>
        /// Builds an Android ACTION_SEND intent that carries an image URI as EXTRA_STREAM with type
        /// image/png. It starts the intent from Unity's current activity and reports before and
        /// after as warnings.
        /// </summary>
        private void Share()
        {
            //https://developer.android.com/training/sharing/shareaction.html#ShareBasicText
            DevTools.Report( "begin share", " ", LanteTra.Develop.ReportLevel.warning );
            AndroidJavaClass intentClass = new AndroidJavaClass( "android.content.Intent" );
            AndroidJavaObject intent = new AndroidJavaObject( "android.content.Intent" );
            intent.Call<AndroidJavaObject>( "setAction", intentClass.GetStatic<string>( "ACTION_SEND" ) );
            AndroidJavaClass uriClass = new AndroidJavaClass( "android.net.Uri" );
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>( "parse", "https://www.google.ru/images/nav_logo242.png" );
            intent.Call<AndroidJavaObject>( "putExtra", intentClass.GetStatic<string>( "EXTRA_STREAM" ), uriObject );
            intent.Call<AndroidJavaObject>( "setType", "image/png" );
            AndroidJavaClass unity = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>( "currentActivity" );
            currentActivity.Call( "startActivity", intent );
            DevTools.Report( "StopShare", " ", LanteTra.Develop.ReportLevel.warning );
        }
    }
}
