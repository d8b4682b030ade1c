/*
 * Draws a row of page markers, one per page and 0.05sh apart, with the current page's marker using
 * the current sprite and the rest the other sprite. It either mirrors a PageSlider, following its
 * page-change event and sending taps to it, or works on its own, where taps call a callback and
 * then move the highlight. currentPageIdex records which marker is lit and has to stay within
 * pageMarkers.
 */
using System;
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;

namespace DB.GUI
{
  public class PageSwitcher : Rect
  {
    private TexturedRect[] pageMarkers;
    private Atlas atlas;
    private AtlasSprite otherPage, activePage;
    private int currentPageIdex;
    private Action<int> action;


    public PageSwitcher( LanteTra.UI.Advanced.PageSlider slider )
    {
      int markersCount = slider.pagesCount;

      pageMarkers = new TexturedRect[markersCount];
      atlas       = Atlas.Get( "shared" );
      otherPage   = atlas[ "slider.page.other" ];
      activePage  = atlas[ "slider.page.current" ];

      // The width covers all markers: 4 pages give 0.2sh, with markers at left 0, 0.05, 0.1 and
      // 0.15sh.
      style = "width:" + ( markersCount * 0.05f ) + "sh;height:0.046sh;";

      for( int i = 0 ; i < markersCount ; i++ )
      {
        int idx = i;
        pageMarkers[i] = new TexturedRect().SetSprite( ( i == slider.curentPageIndex ) ? activePage : otherPage, SpriteSetMode.textureAndSize )
          .Style( "top:0px;left:" + ( i * 0.05f ) + "sh" )
          .AppendTo( this )
          .OnTap( ( s, e ) => slider.SwitchToPage( idx ) ) as TexturedRect;
      }

      currentPageIdex = slider.curentPageIndex;

      // The marker moves as soon as the slider starts changing page, not when the change ends.
      slider.onPageChangingStarted += ( s, p ) => {
        int newIdx = p;

        pageMarkers[currentPageIdex].SetSprite( otherPage, SpriteSetMode.textureAndSize );
        pageMarkers[newIdx].SetSprite( activePage, SpriteSetMode.textureAndSize );

        currentPageIdex = newIdx;
      };
    }

    public PageSwitcher( int pageCount, Action<int> action = null )
    {
      this.action = action;
      CreateSwitchers( pageCount );
      currentPageIdex = 0;
    }

    public void SetPageCount( int count )
    {    
      // Rebuilding resets the highlight to page 0, whatever page was lit before.
      CreateSwitchers( count );
      currentPageIdex = 0;
    }

    private void CreateSwitchers( int pageCount )
    {
      if( pageMarkers != null )
        foreach( TexturedRect marker in pageMarkers )
          marker.Remove();

      pageMarkers = new TexturedRect[pageCount];
      atlas = Atlas.Get( "shared" );
      otherPage = atlas["slider.page.other"];
      activePage = atlas["slider.page.current"];

      style = "width:" + ( pageCount * 0.05f ) + "sh;height:0.046sh;";

      for( int i = 0 ; i < pageCount ; i++ )
      {
        int idx = i;
        TexturedRect marker = new TexturedRect().SetSprite( ( i == 0 ) ? activePage : otherPage, SpriteSetMode.textureAndSize )
          .Style( "top:0px;left:" + ( i * 0.05f ) + "sh" )
          .AppendTo( this ) as TexturedRect;

        pageMarkers[i] = marker;
        
        // Without an action the markers get no tap handler, and only SwitchPage can move the
        // highlight.
        if( action != null )
          marker.SetSprite( ( i == 0 ) ? activePage : otherPage, SpriteSetMode.textureAndSize )
            .Style( "top:0px;left:" + ( i * 0.05f ) + "sh" )
            .AppendTo( this )
            .OnTap( ( s, e ) => {
              action( idx );
              SwitchPage( idx );
            } );
      }

    }

    public void SwitchPage ( int pageIndex )
    {
      // Selecting the lit page does nothing; any other index must be within the marker array.
      if( pageIndex == currentPageIdex ) return;
      
      pageMarkers[currentPageIdex].SetSprite( otherPage, SpriteSetMode.textureAndSize );
      pageMarkers[pageIndex].SetSprite( activePage, SpriteSetMode.textureAndSize );

      currentPageIdex = pageIndex;
    }
  } // PageSwitcher


}
