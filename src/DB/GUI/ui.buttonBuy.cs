/*
 * Builds the round buttons used in notification dialogs. Four variants derive from ButtonShared
 * and differ in sprite colour, label setup and how a disabled label is tinted; each fixes its
 * width at 0.28sh after the base has built it. NotificationButton_ is a separate Panel that draws
 * its own sprite and highlight and handles touches itself, remembering which touch pressed it so
 * that only that touch can relight it or fire its action.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using System;

namespace DB.GUI
{


  public class NotificationBuyButton : ButtonShared
  {


    /// <summary>
    /// Gold selects the blue sprite and every other type the green one; the base gets an empty
    /// title because the label text comes from the cost below.
    /// </summary>
    public NotificationBuyButton(int cost, NotificationButtonType type, Action tapAction): base( string.Empty, tapAction, ( type == NotificationButtonType.gold ) ? ButtonShared.TextureSprite.roundBig_Blue : ButtonShared.TextureSprite.roundBig_Green)
    {
      label.SetEmbedProcess( Helpers.DescIconDrow_45 ).SetFontSize( 0.045f.screenHeight() ).Style( "top:0.0185sh;left:-0.0075sh;" );

      // Only silver and gold set a text, so any other type leaves the label empty. {0:N} prints
      // the cost with group separators taken from Helpers.numberFormat.
      if( type == NotificationButtonType.silver )
      {
        SetLabelText( string.Format( Helpers.numberFormat, "<* e=silver.big;> {0:N}", cost ) );
      }

      else if( type == NotificationButtonType.gold )
      {
        SetLabelText( string.Format( Helpers.numberFormat, "<* e=gold.big;> {0:N}", cost ) );
        // Gold also tints the label yellow, while silver keeps the base colour.
        label.color = new Color( 0.973f, 0.796f, 0.262f );
      }

      Style( "width:0.28sh;" );
    }


  }

  public class NotificationButton: ButtonShared
  {
    public NotificationButton( string title, Action tapAction ): base( title, tapAction, ButtonShared.TextureSprite.roundBig_Blue )
    {
      label.SetFontSize( 0.045f.screenHeight() ).Style( "top:0.0185sh;" );
      
      // The title is used as the format string, so braces in it are read as format items and
      // literal ones must be doubled.
      SetLabelText( string.Format( Helpers.numberFormat, title ) );

      Style( "width:0.28sh;" );
    }
  }


  public class NotificationButtonGreen: ButtonShared
  {
    public NotificationButtonGreen( string title, Action tapAction ): base( title, tapAction, ButtonShared.TextureSprite.roundBig_Green )
    {
      label.SetFontSize( 0.045f.screenHeight() ).Style( "top:0.0185sh;" );
      
      SetLabelText( string.Format( Helpers.numberFormat, title ) );

      Style( "width:0.28sh;" );
    }

    /// <summary>
    /// Calls the base first, then turns the label dark gray when disabling; enabling leaves the
    /// label colour as it is.
    /// </summary>
    public override ButtonShared Disable( bool desabled = true )
    {
      base.Disable( desabled );

      if( desabled == true ) label.color = new Color( 0.2f, 0.2f, 0.2f );

      return this;
    }
  }

public class NotificationButtonOrange : ButtonShared
  {
    public NotificationButtonOrange( string title, Action tapAction ): base( title, tapAction, ButtonShared.TextureSprite.roundBig_Orange )
    {
      label.SetEmbedProcess( Helpers.DescIconDrow_45 ).SetFontSize( 0.045f.screenHeight() ).Style( "top:0.0185sh;" );
      
      SetLabelText( string.Format( Helpers.numberFormat, title ) );

      Style( "width:0.28sh;" );
    }

    /// <summary>
    /// Same as the green variant, but the parameter has no default here, so callers holding this
    /// type must pass it.
    /// </summary>
    public override ButtonShared Disable( bool desabled )
    {
      base.Disable( desabled );

      if( desabled == true ) label.color = new Color( 0.2f, 0.2f, 0.2f );

      return this;
    }
  }


  public class NotificationButton_ : Panel
  {
    /// <summary>
    /// Loaded on the first construction and shared by all instances.
    /// </summary>
    private static Atlas atlas;

    private Panel hightlight;
    /// <summary>
    /// Touch that last pressed the button; FingerOver and FingerUp compare against it by reference
    /// and ignore other touches.
    /// </summary>
    private FingerTouchState fingerTouch;
    public  Label label;

    private Action tapAction;
    private Color  labelColor;

    public NotificationButton_( string title, Action tapAction, Color labelColor, bool enabled = true ): base( 0.0118f.screenHeight() )
    {
      if( atlas == null ) atlas = Atlas.Get( "shared" );

      SetSprite( atlas[ "button.round" ], 9.pixels() )
        .Style( "width:0.23sh;height:0.08sh;" );

      label = new Label( 0.045f.screenHeight(), TextAlign.center, TextVAlign.top, null )
        .SetEmbedProcess( Helpers.DescIconDrow_StartRace )
        .SetLineHeight( 1 )
        .SDF_SetThreshold( 0.1f, 0.5f )
        .SetText( title )
        .Style( "width:100%;height:0.05sh;top:0.011sh;z-index:5;" )
        .AppendTo( this ) as Label;

      // Only an enabled button gets the highlight, the finger handlers and the stored action and
      // colour, so a disabled one can never fire.
      if( enabled )
      {
        hightlight = new Panel( 0.0118f.screenHeight() )
          .SetSprite( atlas[ "button.round.highlight" ], 9.pixels() )
          .Style( "width:100%;height:100%;" )
          .AppendTo( this )
          .IgnoreEvents()
          .SetOuter( true )
          .Hide() as Panel;

        this.OnFingerDown( FingerDown ).OnFingerOver( FingerOver ).OnFingerOut( FingerOut ).OnFingerUp( FingerUp );

        this.tapAction   = tapAction;
        this.labelColor = labelColor;
        label.color      = labelColor;
      }
      else
      {
        label.color = new Color( 0.5f, 0.5f, 0.5f );
        // Disabled look: gray label and the whole panel drawn at saturation 0.
        this.Render_Correction( RMode_Correction.saturation );
        this.saturation = 0;
      }
    }

    private void FingerDown( Element s, LanteTra.UI.Event e )
    {
      FingerTouchState state = e.addParams as FingerTouchState;
      this.fingerTouch = state;

      // Running animations are stopped first so repeated touches do not stack fades or colour
      // changes.
      hightlight.StopAnimation().FadeIn( 0.1f );
      label.StopAnimation().Animate( 0.07f, new LanteTra.UI.Animations.Color( UnityEngine.Color.black ) );
    }

    private void FingerUp( Element s, LanteTra.UI.Event e )
    {
      FingerTouchState state = e.addParams as FingerTouchState;
      // A release by any touch other than the one that pressed the button is ignored.
      if( this.fingerTouch != state ) return;

      // The action runs from a timer 0.16 s after release, not inside the touch handler.
      new LanteTra.Timer( 0.16f, tapAction, "NotificationButton_.FingerUp" );
    }

    private void FingerOver( Element s, LanteTra.UI.Event e )
    {
      FingerTouchState state = e.addParams as FingerTouchState;
      if( this.fingerTouch != state ) return;

      hightlight.StopAnimation().FadeIn( 0.1f );
      label.StopAnimation().Animate( 0.07f, new LanteTra.UI.Animations.Color( UnityEngine.Color.black ) );
    }

    /// <summary>
    /// Reacts to any touch leaving and returns to the resting look using the stored label colour.
    /// </summary>
    private void FingerOut( Element s, LanteTra.UI.Event e )
    {
      hightlight.StopAnimation().FadeOut( 0.1f );
      label.StopAnimation().Animate( 0.07f, new LanteTra.UI.Animations.Color( labelColor ) );
    }

  }
}
