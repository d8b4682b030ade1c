/*
 * Carousel of names that shows the current one in the middle with its neighbours smaller and
 * dimmer on each side. Five holders sit at fixed slots: 0 and 4 are hidden spares at the left and
 * right, 1 and 3 the side slots, 2 the centre. A horizontal drag starts a scroll routine that
 * Update advances each frame. When it ends, the index moves by one, a RebuildLables call is queued
 * that snaps the holders back to their slots and reassigns the names, onPartitionChanged is raised
 * and the arrows come back.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;

using LanteTra.Tools.Unity;

namespace DB.GUI
{
  public class PartitionSelector: TexturedRect
  {
    public event System.Action<int> onPartitionChanged;

    /// <summary>
    /// State of the frame-driven scroll; in idle, Update does nothing beyond the base.
    /// </summary>
    enum Routine
    {
      idle,
      scrollNext,
      scrollPrev
    }

    /// <summary>
    /// Progress grows by deltaTime times this value, so a full scroll takes 0.5 s.
    /// </summary>
    private const float scrollAnimationSpeed = 2f;

    /// <summary>
    /// Side slots sit 0.30sh from the centre at scale 0.70; sideColor is the gray level of side
    /// labels.
    /// </summary>
    private const float  sideLabelOffset  = 0.30f;
    private const float  sideLabelScale   = 0.70f;
    private const float  sideLabelDownScale  = 0.30f;

    private const float  sideColor  = 0.50f;
    private const float  sideColorOffset  = sideColor;


    private Routine routine;
    private float   routineProgress;

    private Element[] typesHolder;
    private Label[]   typesLable;

    private TexturedRect[] arrows;

    private string[] paintNames;

    /// <summary>
    /// Easing curves built once for all instances; Update reads them as sin and cos of the scroll
    /// progress.
    /// </summary>
    private static AnimationCurve curveSin, curveCos;

    static PartitionSelector()
    {
      curveSin = Common.CurveDeserealize( "0:0:2:2;1:1:0:0" );
      curveCos = Common.CurveDeserealize( "0:1:0:0;1:0:-2.0:-2.0" );
    }

    public PartitionSelector( string[] names )
    {
      Style( "width:100%;height:0.2276sh;color:#000a;center:0px;top:0px;" );


      typesHolder = new Element[5];
      typesLable = new Label[5];

      paintNames = names;

      for( int i = 0 ; i < 5 ; i++ )
      {
        typesHolder[i] = new LanteTra.UI.Rect().Style( "width:0px;height:0px;top:0.15sh;" ).AppendTo( this );
        
        // Each label is its holder's first child, and RebuildLables and Update colour it through
        // firstChild.
        typesLable[i] = new Label( 0.07f.screenHeight(), TextAlign.center, TextVAlign.top,null ).Style( "center:0px;middle:-0.0451sh;" ).SetOuter( parentNode ).AppendTo( typesHolder[i] ) as Label;

      }

      typesHolder[0].Hide().center = new ScreenHeight( (-sideLabelOffset) );
      typesHolder[1].center  = new ScreenHeight( (-sideLabelOffset) );
      typesHolder[2].center  = new ScreenHeight( 0 );
      typesHolder[3].center  = new ScreenHeight( sideLabelOffset );
      typesHolder[4].Hide().center  = new ScreenHeight( sideLabelOffset );

      OnFingerDrag( FingerDrag );

      routine = Routine.idle;


      Atlas atlas = Atlas.Get( "shared" );

      arrows = new TexturedRect[2];
      arrows[0] = new TexturedRect().SetSprite( atlas[ "type.switch.arrow" ], SpriteSetMode.textureAndSize ).Style( "top:0.125sh;center:-0.17sh;" ).AppendTo( this ) as TexturedRect;
      arrows[1] = new TexturedRect().SetSprite( atlas[ "type.switch.arrow" ].FlopU(), SpriteSetMode.textureAndSize ).Style( "top:0.125sh;center:0.17sh;" ).AppendTo( this ) as TexturedRect;

      RebuildLables();
    }

    public void ChangePartition( int partition )
    {
      // Jumps straight to a partition with no animation and no onPartitionChanged; the value must
      // be within the names array.
      currentIndex = partition;
      RebuildLables();
    }

    private void RebuildLables()
    {

      typesHolder[0].Hide().center = new ScreenHeight( (-sideLabelOffset) );
      typesHolder[0].firstChild.color = new UnityEngine.Color( sideColor, sideColor, sideColor );

      typesHolder[1].center = new ScreenHeight( (-sideLabelOffset) );
      typesHolder[1].scale = new UnityEngine.Vector2( sideLabelScale, sideLabelScale );
      typesHolder[1].firstChild.color = new UnityEngine.Color( sideColor, sideColor, sideColor );

      typesHolder[2].center  = new ScreenHeight( 0 );
      typesHolder[2].scale = new UnityEngine.Vector2( 1f, 1f );
      typesHolder[2].firstChild.color = new UnityEngine.Color( 1f, 1f, 1f );

      typesHolder[3].center  = new ScreenHeight( sideLabelOffset );
      typesHolder[3].scale = new UnityEngine.Vector2( sideLabelScale, sideLabelScale );
      typesHolder[3].firstChild.color = new UnityEngine.Color( sideColor, sideColor, sideColor );

      typesHolder[4].Hide().center  = new ScreenHeight( sideLabelOffset );
      typesHolder[4].firstChild.color = new UnityEngine.Color( sideColor, sideColor, sideColor );

      // Names wrap around: slot i shows name (currentIndex - 2 + i) modulo count, with count added
      // first so the sum stays non-negative for two or more names. With 4 names and currentIndex 0
      // the slots show names 2, 3, 0, 1, 2. An empty names array makes the modulo throw.
      int count = paintNames.Length;

      for( int i = 0 ; i < 5 ; i++ )
      {
        typesLable[i].SetText( paintNames[ ( currentIndex - 2 + i + count ) % count ] );
      }

    }

    /// <summary>
    /// Slides each arrow outward from ±0.17 to ±0.21 while fading it out over 0.1 s; ShowArrows
    /// reverses this.
    /// </summary>
    private void HideArrows()
    {
      arrows[0].Animate( 0.1f, new LanteTra.UI.Animations.Center( -0.21f ), new LanteTra.UI.Animations.Opacity( 0 ) );
      arrows[1].Animate( 0.1f, new LanteTra.UI.Animations.Center( 0.21f ), new LanteTra.UI.Animations.Opacity( 0 ) );
    }

    private void ShowArrows()
    {
      arrows[0].Animate( 0.1f, new LanteTra.UI.Animations.Center( -0.17f ), new LanteTra.UI.Animations.Opacity( 1 ) );
      arrows[1].Animate( 0.1f, new LanteTra.UI.Animations.Center( 0.17f ), new LanteTra.UI.Animations.Opacity( 1 ) );
    }

    /// <summary>
    /// Scrolling to the next name reveals the right spare so it can grow in from that side.
    /// </summary>
    private void TurnNext()
    {
      routine = Routine.scrollNext;
      routineProgress = 0;
      typesHolder[4].Show();

      HideArrows();
    }

    private void TurnPrev()
    {
      routine = Routine.scrollPrev;
      routineProgress = 0;
      typesHolder[0].Show();

      HideArrows();
    }

    /// <summary>
    /// While locked, drags are ignored and no scroll starts.
    /// </summary>
    private bool _locked;
    public  bool locked { get { return _locked; } set { _locked = value; } }

    private void FingerDrag( Element sender, LanteTra.UI.Event evnt )
    {
      if( _locked == true ) return;

      FingerTouchState touchState = evnt.touchState;

      // A drag whose current point is left of its start scrolls to the next name, anything else to
      // the previous one. Each drag event restarts the routine from progress 0.
      if( touchState.startPosition.x > touchState.position.x ) TurnNext();
      else TurnPrev();
    }

    private int currentIndex;

    public override void Update()
    {
      base.Update();

      float sin, cos;

      switch( routine )
      {
      case Routine.idle:
        break;

      case Routine.scrollNext:

        routineProgress += Time.deltaTime * scrollAnimationSpeed;

        if( routineProgress < 1 )
        {
          
          // Holder 1 shrinks as 0.70 times (1 - progress) and holder 4 grows as 0.70 times
          // progress, so at progress 0.5 both are at 0.35.
          sin = curveSin.Evaluate( routineProgress );
          cos = curveCos.Evaluate( routineProgress );

          float scale =  sideLabelScale * (1 - routineProgress);
          float color = 1 - 0.5f * cos;
      
          typesHolder[1].scale = new Vector2( scale, scale );
          typesHolder[1].center  = new ScreenHeight( (-sideLabelOffset) * cos );

          scale =  sideLabelScale + sideLabelOffset * cos;
          color = 1 - 0.5f * sin;
          typesHolder[2].scale = new Vector2( scale, scale );
          typesHolder[2].center  = new ScreenHeight( -sideLabelOffset * sin );
          typesHolder[2].firstChild.color = new UnityEngine.Color( color, color, color );

          // Holder 3 takes colour 0.5 + 0.5 times sin and centre 0.30 times cos, so it is white at
          // the centre once sin is 1 and cos is 0.
          scale = sideLabelScale + sideLabelOffset * sin;
          color = sideColor + sideColorOffset * sin;
          typesHolder[3].scale = new Vector2( scale, scale );
          typesHolder[3].center  = new ScreenHeight( sideLabelOffset * cos );
          typesHolder[3].firstChild.color = new UnityEngine.Color( color, color, color );
          
           scale = sideLabelScale * routineProgress;
          typesHolder[4].scale = new Vector2( scale, scale );
          typesHolder[4].center  = new ScreenHeight( sideLabelOffset * sin );
        }
        else
        {
          // The holders keep their animated positions until the queued RebuildLables resets them
          // and shifts the names by one.
          routine = Routine.idle;
          currentIndex = ( currentIndex + 1 ) % paintNames.Length;
          LanteTra.Application.ExecuteBeforeUpdate( RebuildLables );

          // Subscribers get the new index, already wrapped: with 4 names, next from 3 gives 0.
          if( onPartitionChanged != null ) onPartitionChanged( currentIndex );

          ShowArrows();
        }
        
        break;


      case Routine.scrollPrev:

        routineProgress += Time.deltaTime * scrollAnimationSpeed;

        if( routineProgress < 1 )
        {
          sin = curveSin.Evaluate( routineProgress );
          cos = curveCos.Evaluate( routineProgress );

          // Mirror of the next-scroll: holder 0 grows in from the left while holder 3 shrinks as
          // 0.70 times (1 - progress).
          float scale =  sideLabelScale * routineProgress;
          typesHolder[0].scale = new Vector2( scale, scale );
          typesHolder[0].center  = new ScreenHeight( (-sideLabelOffset) * sin );

          scale =  sideLabelScale + sideLabelOffset * sin;
          float color = 0.5f + 0.5f * sin;
          typesHolder[1].scale = new Vector2( scale, scale );
          typesHolder[1].center  = new ScreenHeight( -sideLabelOffset * cos );
          typesHolder[1].firstChild.color = new UnityEngine.Color( color, color, color );

          scale = sideLabelScale + sideLabelOffset * cos;
          color = 0.5f + 0.5f * cos;
          typesHolder[2].scale = new Vector2( scale, scale );
          typesHolder[2].center  = new ScreenHeight( sideLabelOffset * sin );
          typesHolder[2].firstChild.color = new UnityEngine.Color( color, color, color );

          scale = sideLabelScale * ( 1 - routineProgress );
          typesHolder[3].scale = new Vector2( scale, scale );
          typesHolder[3].center  = new ScreenHeight( sideLabelOffset * cos );
        }
        else
        {
          routine = Routine.idle;
          // Adding the length before the modulo keeps the index non-negative: previous from 0 with
          // 4 names gives 3.
          currentIndex = ( currentIndex - 1 + paintNames.Length ) % paintNames.Length;
          LanteTra.Application.ExecuteBeforeUpdate( RebuildLables );

          if( onPartitionChanged != null ) onPartitionChanged( currentIndex );

          ShowArrows();
        }
        break;
      }
    }

    public override void Remove()
    {
      base.Remove();
      // Subscribers are dropped after removal so the carousel no longer calls back into them.
      onPartitionChanged = null;
    }

  }
}
