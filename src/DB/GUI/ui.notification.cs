/*
 * Shows a modal notification: the object itself is a full-screen dimming layer that fades in to
 * 0.65 alpha over 0.25 s and holds a centred window with a header, a bordered content container, a
 * glow behind it, an optional close button and optional text. The layer is added to the root and
 * stops taps and finger-downs from propagating past it. Construction pushes an escape action on
 * the current environment and Remove pops it, so each notification has to be removed for the push
 * and pop to stay paired.
 */
using System;
using LanteTra.UI;

namespace DB.GUI
{

public class NotificatorBase: TileTextureRect
{
  protected Border _container;
  private LanteTra.Environment activeEnvironment;

  private Border    glow;
  private TexturedRect closeButton;

  protected Label  textLabel;
  private   Label  headerLabel;

  public NotificatorBase( string title, string text = null, bool needCloseButton = true )
  {
    Atlas atlas = Atlas.Get( "shared" );

    AtlasSprite back = atlas[ "notification.back" ];

    // The tile height keeps the sprite's proportions as 32 times height over width, so a 200 by
    // 100 sprite gives 16.
    windowBack = new TileTextureRect().SetTexture( back.texture, back.uv, new UnityEngine.Vector2( 120, ( 32.0f * back.height.value / back.width.value ) ), UnityEngine.Vector2.zero )
      .Style( "center:0px;middle:0px;width:0.7026sh;height:0.4052sh;z-index:10;" )
      .AppendTo( this ) as TileTextureRect;


    AtlasSprite shader = atlas[ "screen.shader" ];
    SetTexture( shader.texture, shader.uv, new UnityEngine.Vector2( 100, 70 ), UnityEngine.Vector2.zero );

    Style( "width:100%;height:100%;z-index:250;color:#fff0;" ).Animate( 0.25f, new LanteTra.UI.Animations.Color( new UnityEngine.Color( 1, 1, 1, 0.65f ) ) );


    Element headerBorder = new TexturedRect().SetSprite( atlas[ "notification.header" ], SpriteSetMode.textureAndSize )
      .Style( "width:100%;z-index:20;" )
      .AppendTo( windowBack );

    headerLabel = new Label( 0.052f.screenHeight(), TextAlign.center, TextVAlign.top, null )
      .SetText( title )
      .SetColorFilling( UnityEngine.Color.white, new UnityEngine.Color( 0.55f, 0.75f, 0.98f ), FontColorFilling.verticalGradient )
      .Style( "width:100%;height:0.1sh;top:0.005sh;" )
      .AppendTo( headerBorder ) as Label;

    _container = new Border( 0.0078f.screenHeight() )
      .SetSprite( atlas[ "notification.border" ], new Unit( 6 ) )
      .Style( "width:100%;height:100%;pixel-correction:-0.0026#sh;z-index:10;" )
      .SetOuter( true )
      .AppendTo( windowBack ) as Border;

    glow = new Border( 0.23f.screenHeight() )
      .SetSprite( atlas[ "notification.glow" ], new Unit( 25 ) )
      .Style( "width:100%;height:100%;pixel-correction:-0.14#sh;z-index:-10;" )
      .SetOuter( true )
      .AppendTo( windowBack ) as Border;

    // The close button goes through Close, so a subclass that overrides Close also changes what
    // this button does.
    if( needCloseButton == true )
    {
      closeButton = new TexturedRect().SetSprite( atlas[ "notification.close" ], SpriteSetMode.textureAndSize )
        .Style( "right:-0.0263sh;top:-0.0263sh;z-index:30;" )
        .SetOuter( LanteTra.UI.GUI.active.rootNode )
        .OnTap( ( s, e ) => Close() )
        .AppendTo( _container ) as TexturedRect;
    }

    // Without text no textLabel is created, and SetLabelText then has no label to set.
    if( text != null )
    {
      textLabel = new Label( 0.04f.screenHeight(), TextAlign.center, TextVAlign.middle, null )
       .SetText( text )
       .SetColorFilling( UnityEngine.Color.white, FontColorFilling.solid )
       .Style( "width:0.54sh;height:0.1315sh;color:#fff;top:0.12sh;center:0.0sh;" )
       .AppendTo( _container ) as Label;
    }

    AppendToRoot();
    OnTap( Element.BlockPropagation );
    OnFingerDown( Element.BlockPropagation );
    
    // The environment is kept so that Remove pops from this same one even if another becomes
    // current later.
    activeEnvironment = LanteTra.Environment.current;
    // Escape closes the notification only when it was built with a close button; otherwise this
    // handler does nothing.
    activeEnvironment.PushEscapeAction( () => { if( needCloseButton == true ) Close(); return false; } );
  }


  public Element container { get { return _container; } }

  public TileTextureRect windowBack { get; protected set; }

  public event Action onClosed;

  protected void SetLabelText( string text )
  {
    textLabel.SetText( text );
  }

  protected void SetTitleText( string text )
  {
    headerLabel.SetText( text );
  }

  protected void SetTitleEmbed( Action<TextEmbed> onEmbed )
  {
    headerLabel.SetEmbedProcess( onEmbed );
  }

  protected void SetIcon( AtlasSprite sprite )
  {
  }

  public virtual void Close()
  {
    Remove();
  }

  /// <summary>
  /// Order: the element is removed, then the onClosed handlers run, then the escape action is
  /// popped, so the handlers still run while this notification's escape action is pushed.
  /// </summary>
  public override void Remove()
  {
    base.Remove();

    if( onClosed != null ) onClosed();
    
    activeEnvironment.PopEscapeAction();
  }

}


}
