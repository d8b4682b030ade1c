/*
 * Builds the audio settings page with three labelled sliders, for music, car and environment
 * volume. Each slider starts from its current DB.Config.audio value, and its change handler writes
 * the new value back to that config. Music changes also go straight to MusicManager.globalVolume,
 * so they are heard at once.
 */
using System;

using DB.Progress;

using LanteTra;
using LanteTra.UI.Advanced;
using LanteTra.UI;

namespace DB.GUI.Garage.Burger
{
    public class ConfigContent : ContentHolder
    {
        public ConfigContent( BurgerMenu menu ) : base( menu, true )
        {
            new Label( height: 0.05f.sheight() )
                    .SetText( Localization.GetString( "garage.burger.audio.music" ) )
                    .Style( "width:85%;height:0.05sh;center:0px;top:0.15sh;" )
                    .AppendTo( this );

            var musicSlider = new SettiningFloatSlider( 0, 1, DB.Config.audio.music );
            musicSlider.Style( "top:0.21sh;center:0px;width:90%;" ).AppendTo( this );

            new Label( height: 0.05f.sheight() )
                    .SetText( Localization.GetString( "garage.burger.audio.cars" ) )
                    .Style( "width:85%;height:0.05sh;center:0px;top:0.35sh;" )
                    .AppendTo( this );

            var carSlider = new SettiningFloatSlider( 0, 1, DB.Config.audio.cars );
            carSlider.Style( "top:0.41sh;center:0px;width:90%;" ).AppendTo( this );

            new Label( height: 0.05f.sheight() )
                    .SetText( Localization.GetString( "garage.burger.audio.env" ) )
                    .Style( "width:85%;height:0.05sh;center:0px;top:0.55sh;" )
                    .AppendTo( this );

            // Unlike the other two sliders, the environment slider's lower bound is 0.1, so
            // environment sound cannot be turned fully off here.
            var envSlider = new SettiningFloatSlider( 0.1f, 1, DB.Config.audio.environment );
            envSlider.Style( "top:0.61sh;center:0px;width:90%;" ).AppendTo( this );


            // Handlers are attached after all sliders are built. Each handler writes only its own
            // config field.
            musicSlider.onChange += ( FloatSlider s, float v ) =>
            {
                MusicManager.globalVolume = v;
                DB.Config.audio.music = v;
            };
            carSlider.onChange += ( FloatSlider s, float v ) =>
            {
                DB.Config.audio.cars = v;
            };
            envSlider.onChange += ( FloatSlider s, float v ) =>
            {
                DB.Config.audio.environment = v;
            };
        }

    }
}
