/*
 * Config-screen sliders: both take their track and runner sprites from the shared atlas with the
 * same sizes, and the integer one also draws tick marks and then sets its value to the current
 * variant.
 */
using LanteTra.UI;
using LanteTra.UI.Advanced;

using UnityEngine;

namespace DB.GUI
{

public class SettiningIntSlider: IntSlider
{
  private Atlas atlas;

  public SettiningIntSlider( int variantsCount, int currentVariant ): base( variantsCount )
  {
    atlas = Atlas.Get( "shared" );
    
    SetStretch(
      new ScreenHeight( 0.0276f ), new ScreenHeight( 0.0144f ),
      atlas[ "slider.cfg.stretch" ],
      new Unit( 21 )
    );
    
    SetTics( new ScreenHeight( 0.0039f ), atlas[ "slider.cfg.tics" ] );
    
    SetRunner( new ScreenHeight( 0.0f ), atlas[ "slider.cfg.runner" ] );

    // Set only after the track, ticks and runner are in place.
    value = currentVariant;
  }
}


public class SettiningFloatSlider: FloatSlider
{
  private Atlas atlas;

  public SettiningFloatSlider( float min, float max, float current ): base( min, max, current )
  {
    atlas = Atlas.Get( "shared" );
    
    SetStretch(
      new ScreenHeight( 0.0276f ), new ScreenHeight( 0.0144f ),
      atlas[ "slider.cfg.stretch" ],
      new Unit( 21 )
    );
    
    SetRunner( new ScreenHeight( 0.0f ), atlas[ "slider.cfg.runner" ] );
  }
}

}
