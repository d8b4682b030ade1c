/*
 * Base for the hexagon entries of the garage menu. Each entry is drawn as a hexagon icon joined by
 * a pin, slope and loop connector, with a title and description that slide in and out. Subclasses
 * call SetIcon and CreatePin in their constructors, then either set onActivaton or fill
 * submenuItems. Init fades every part in, and when the last fade ends PrepareEvents binds the
 * finger handlers. A tap then runs onActivaton, or OpenSubmenu lays the entries out as hexagons
 * around the icon. The static selected field lets opening one item close the submenu of the
 * previously opened one.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using DB.GUI.Garage;

using System;
using System.Collections.Generic;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Color = UnityEngine.Color;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Garage
{
	public abstract class MenuItem:Rect
	{
		/// <summary>
		/// Protected so that subclasses can show or hide its attention mark from Prepare.
		/// </summary>
		protected Hexogen mainIcon;		
		Atlas atlas;
		TexturedRect pin;
		TexturedRect slope;
		Element loop;

		Label title;
		Label description;

		/// <summary>
		/// Holds the light hexagons created by ShowGhosts. Three slots are enough because every
		/// mask has two or three bits set.
		/// </summary>
		Element []ghosts;
		/// <summary>
		/// Bit i of a mask selects ghostsPositions[i]. For example, 0b101001 sets bits 0, 3 and 5,
		/// which gives offsets (0,-105), (0,105) and (-80,-52.5).
		/// </summary>
		static int[] ghostsMaskLeft = new int[]
		{
			0b101001,
			0b011001,
			0b001001,
			0b101000,
			0b010001,
		};
		/// <summary>
		/// Used in place of the left table when isLeft is false.
		/// </summary>
		static int[] ghostsMaskRight = new int[]
		{
			0b010100,
			0b001101,
			0b000110,
			0b001010,
			0b000101,
			0b001001,
		};

		/// <summary>
		/// Entry i of this list is placed at slot (i + submenuOffset) % 6, so slots repeat after
		/// six entries.
		/// </summary>
		protected System.Collections.Generic.List<SubmenuItem> submenuItems;
		protected int submenuOffset = 0;
		/// <summary>
		/// Six offsets in percent, one per hexagon neighbour of the icon. They are shared by the
		/// ghost masks and the submenu slots.
		/// </summary>
		static Vector2[] ghostsPositions = new Vector2[]
		{
			new Vector2(  0f, -105f ),
			new Vector2( 80f, -52.5f),
			new Vector2( 80f, 52.5f ),
			new Vector2(  0f,  105f ),
			new Vector2(-80f, 52.5f ),
			new Vector2(-80f, -52.5f),
		};
		/// <summary>
		/// Set by CreatePin. It chooses the mask table in ShowGhosts and the side that takes the
		/// larger correction in Highlight_On.
		/// </summary>
		bool isLeft;

		public MenuItem( HexoMenu menu )
		{
			this.menu = menu;
			atlas = LanteTra.UI.Atlas.Get( "hexoMenu" );


			mainIcon = new Hexogen().AppendTo( this ) as Hexogen;


			// Pin, slope and loop start with zero alpha, and Init fades them in. CreatePin anchors
			// them afterwards.
			pin = new TexturedRect()
				.SetSprite( atlas[ "pin"], SpriteSetMode.textureAndSize, 0, 0 )
				.Style( "center:0px;middle:0px;color:#fff0;")
				.AppendTo( this ) as TexturedRect;

			slope = new TexturedRect()
				.AppendTo( this )
				.Style( "color:#fff0;" ) as TexturedRect;

			loop = new TexturedRect()
					.MakeDynamic()
					.SetSprite( atlas[ "pin.connector.loop"], SpriteSetMode.textureAndSize, 0, 0 )
					.Style( "width:100%;color:#FFF0;")
					.AppendTo( this );

			// lt and lb are outer strips above and below loop. The title hangs from lt and the
			// description from lb.
			Element lt = new Rect()
									.Style( "color:#777;width:100%;height:0.053sh;bottom:100%;")
									.SetOuter( true )
									.AppendTo( loop );
			Element lb = new Rect()
									.Style( "color:#333;width:100%;height:0.044sh;top:100%;")
									.SetOuter( true )
									.AppendTo( loop );

			Font font = LanteTra.UI.Font.Get();
			// Both labels start at -200% of their strip. Lables_Show later moves the title to
			// bottom 0 and the description to top -7%.
			title = new Label( font, new Unit( 0.045f, SUnit.screenHeight ), TextAlign.center, TextVAlign.top )
						.SetLineHeight( 1f )
						.SDF_SetThreshold( 0.09f, 0.5f )
						.Style( "width:0.21sh;height:0.053sh;bottom:-200%;color:f0.93,0.73,0.12;" )
						.AppendTo( lt ) as Label;

			description = new Label( font, new Unit( 0.029f, SUnit.screenHeight ), TextAlign.center, TextVAlign.top )
						.SetLineHeight( 1f )
						.SDF_SetThreshold( 0.21f, 0.57f )
						.Style( "width:0.21sh;height:0.044sh;top:-200%;" )
						.AppendTo( lb ) as Label;
			// The item height is 0.2026 of the screen height. Each subclass sets the width.
			Style( "height:0.2026sh;" );

			ghosts = new Element[3];
			// The capacity of six matches the six slots around the icon.
			submenuItems = new List<SubmenuItem>( 6 );
		}

		/// <summary>
		/// Has effect only if called before Init reads the flag. A disabled item is greyed, and
		/// PrepareEvents binds no handlers for it.
		/// </summary>
		public void Disable()
		{
			isDisabled = true;
		}

		/// <summary>
		/// Fades each part from transparent to white, or to 0.5 grey when disabled, with staggered
		/// durations from 0.25 to 0.55 s.
		/// </summary>
		public void Init()
		{
			Color c = new Color( 1f, 1f, 1f, 1f );

			if ( isDisabled )
			{
				c = new Color( 0.5f, 0.5f, 0.5f, 1f );

				// Saturation 0 greys out the pin, slope, loop and both icon layers. The labels are
				// tinted grey instead.
				pin .Render_Correction( RMode_Correction.saturation ).saturation = 0;
				slope.Render_Correction( RMode_Correction.saturation ).saturation = 0;
				loop .Render_Correction( RMode_Correction.saturation ).saturation = 0;
				mainIcon .Render_Correction( RMode_Correction.saturation ).saturation = 0;
				mainIcon.icon .Render_Correction( RMode_Correction.saturation ).saturation = 0;

				title      .SetColor( c );
				description.SetColor( c );
			}
			// Animates to 0 the pixel correction that CreatePin set to a random 10 to 39 px on one
			// side.
			Animate( 0.25f, new PixrlCorrection( 0 ) );

			pin .StopAnimation(false ).Animate( 0.25f, new LanteTra.UI.Animations.Color( c ));
			slope.StopAnimation( false ).Animate( 0.3f, new LanteTra.UI.Animations.Color( c ));
			loop.StopAnimation( false ).Animate( 0.4f, new LanteTra.UI.Animations.Color( c ));
			mainIcon.StopAnimation( false ).Animate( 0.5f, new LanteTra.UI.Animations.Color( c ));
			// The icon layer has the longest fade, so handlers are bound only after every part has
			// appeared.
			mainIcon.icon.StopAnimation( false ).Animate( 0.55f, ()=>{ PrepareEvents(); }
								, new LanteTra.UI.Animations.Color( c ));

			Lables_Show();
		}

		/// <summary>
		/// Resets each part to a transparent gold overlay, so the highlight animations only change
		/// alpha.
		/// </summary>
		void PrepareEvents()
		{
			if ( isDisabled )
				return;
			Color c = new Color( 0.93f, 0.73f, 0.12f, 0f );
			mainIcon.Style( "tint:overlay;" ).color = c;
			mainIcon.icon.Style( "tint:overlay;" ).color = c;
			loop.Style( "tint:overlay;" ).color = c;
			slope.Style( "tint:overlay;" ).color = c;
			pin.Style( "tint:overlay;" ).color = c;

			// The flag keeps repeated Init calls from stacking duplicate handlers.
			if ( !eventsBinded )
			{
				eventsBinded = true;
				OnFingerOver( (s,e) => 
				{
					if ( submenuOpened )
						return;
					Highlight_On();
				})
				.OnFingerOut( (s,e) => 
				{
					if ( submenuOpened )
						return;
					Highlight_Off();
				})
				.OnFingerUp( (s,e) => 
				{
					if ( submenuOpened )
						return;
					// A release acts only after Highlight_On has run, so a release without a prior
					// hover does nothing.
					if ( !highlight )
						return;

					Helpers.PlayClickSound( SoundActionID.tap_common );

					if ( onActivaton != null )
					{
						// The activation path closes any other item's submenu but does not record
						// this item as selected.
						if ( selected != null && selected != this )
							selected.Deselect();
						onActivaton();
					}
					else
						OpenSubmenu();
				});
			}
		}

		/// <summary>
		/// forced = true snaps the labels into place, which RemoveSubMenu uses. Otherwise they
		/// slide in over random durations of 0.25 to 0.4 s.
		/// </summary>
		void Lables_Show( bool forced = false )
		{
			if ( forced )
			{
				title      .bottom   = new Unit(      0, SUnit.percent);
				description.top      = new Unit(     -7, SUnit.percent);
			}
			else
			{
				title      .Animate( UnityEngine.Random.Range( 0.25f, 0.35f ), new Animations.Bottom( 0 ));
				description.Animate( UnityEngine.Random.Range( 0.3f,  0.4f ), new Animations.Top(   -7 ));
			}
		}

		/// <summary>
		/// Moves both labels back to -200% while the submenu is open.
		/// </summary>
		void Lables_Hide()
		{
			title.      Animate( UnityEngine.Random.Range( 0.25f, 0.35f ), new Animations.Bottom( -200 ));
			description.Animate( UnityEngine.Random.Range( 0.3f, 0.4f ),   new Animations.Top(    -200 ));
		}

		/// <summary>
		/// Tints every part with a half-transparent gold over 0.1 s and enlarges the icon by
		/// negative corrections. isLeft decides which side takes the 0.022 sh correction. It then
		/// shows ghosts and sets highlight, which the tap handler requires.
		/// </summary>
		void Highlight_On()
		{
			Color c = new Color( 0.93f, 0.73f, 0.12f, 0.5f );

			if ( isLeft )
				mainIcon
					.SetOuter( true )
					.pixelSizeCorrect = new StyleRect( -0.022f, -0.011f,      0f,  -0.011f, SUnit.screenHeight );
			else
				mainIcon
					.SetOuter( true )
					.pixelSizeCorrect = new StyleRect(      0f, -0.011f, -0.022f,  -0.011f, SUnit.screenHeight );

			mainIcon.icon.pixelSizeCorrect = new StyleRect( -0.011f, -0.011f, -0.011f, -0.011f, SUnit.screenHeight );
			// When readyMark is present it moves from 0.029 to 0.035 sh while highlighted.
			if ( mainIcon.readyMark != null )
				mainIcon.readyMark.left = new Unit( 0.035f, SUnit.screenHeight );

			mainIcon .StopAnimation( false ).Animate( 0.1f, new LanteTra.UI.Animations.Color( c ) ).SetOuter( true );
			mainIcon.icon .StopAnimation( false ).Animate( 0.1f, new LanteTra.UI.Animations.Color( c ) );
			loop      .StopAnimation( false ).Animate( 0.1f, new LanteTra.UI.Animations.Color( c ) );
			slope     .StopAnimation( false ).Animate( 0.1f, new LanteTra.UI.Animations.Color( c ) );
			pin       .StopAnimation( false ).Animate( 0.1f, new LanteTra.UI.Animations.Color( c ) );

			// The title grows from 0.045 to 0.05 sh and rises by 7%.
			title.fontParams.charSize = new Unit( 0.05f, SUnit.screenHeight );
			title.bottom = new Unit( 7, SUnit.percent );

			ShowGhosts();

			highlight = true;
		}

		/// <summary>
		/// Undoes Highlight_On: zero-alpha tint, zeroed corrections, a title of 0.045 sh at bottom
		/// 0 and readyMark at 0.029. Any ghosts are also removed.
		/// </summary>
		void Highlight_Off()
		{
			Color c = new Color( 0.93f, 0.73f, 0.12f, 0f );

			mainIcon 
				.SetOuter( false )
				.pixelSizeCorrect = new StyleRect( 0, 0, 0, 0 );
			mainIcon .StopAnimation( false ).Animate( 0.1f, new LanteTra.UI.Animations.Color( c ));
			mainIcon.icon .StopAnimation( false ).Animate( 0.1f, new LanteTra.UI.Animations.Color( c ));
			loop      .StopAnimation( false ).Animate( 0.1f, new LanteTra.UI.Animations.Color( c ));
			slope     .StopAnimation( false ).Animate( 0.1f, new LanteTra.UI.Animations.Color( c ));
			pin       .StopAnimation( false ).Animate( 0.1f, new LanteTra.UI.Animations.Color( c ));

			mainIcon.icon.pixelSizeCorrect = new StyleRect( 0, 0, 0, 0 );
			if ( mainIcon.readyMark != null )
				mainIcon.readyMark.left = new Unit( 0.029f, SUnit.screenHeight );

			title.fontParams.charSize = new Unit( 0.045f, SUnit.screenHeight );
			title.bottom = new Unit( 0, SUnit.percent );

			DeleteHosts();
			highlight = false;
		}

		/// <summary>
		/// Picks a random mask and creates one light hexagon for each set bit, stored in ghosts in
		/// order. Each hexagon fades in over 0.2 to 0.6 s, then fades out over 0.4 to 0.75 s. For
		/// example, with isLeft and mask 0, ghosts[0..2] sit at slots 0, 3 and 5.
		/// </summary>
		void ShowGhosts()
		{
			int mask = UnityEngine.Random.Range( 0, ghostsMaskLeft.Length ); 
			int index = 0;
			int m = isLeft ? ghostsMaskLeft[ mask] : ghostsMaskRight[mask];

			for ( int i = 0; i < 6; ++i )
			{
				if (( m & ( 1 << i) ) != 0 )
				{
					ghosts[index]= new TexturedRect()
												 .SetSprite( atlas[ "lightHexogon"], SpriteSetMode.textureAndSize, 0, 0 )
												 .AppendTo( mainIcon )
												 .SetOuter( true, parentNode )
												 .Style( "left:" + ghostsPositions[i].x + "%;top:" + ghostsPositions[i].y + "%;color:#fff0;" )
												 .Animate( UnityEngine.Random.Range( 0.2f, 0.6f ), 
																 new LanteTra.UI.Animations.Color( new Color( 1, 1, 1, 1 ) ))
												 .Animate( UnityEngine.Random.Range( 0.4f, 0.75f ), 
																 new LanteTra.UI.Animations.Color( new Color( 1, 1, 1, 0 ) ));

					index++;
				}
			}
		}

		/// <summary>
		/// Removes each stored ghost and nulls its slot, so a second call does nothing.
		/// </summary>
		void DeleteHosts()
		{
			for ( int i = 0; i < ghosts.Length; ++i )
				if ( ghosts[i] != null )
				{
					ghosts[i].Remove();
					ghosts[i] = null;
				}
		}

		/// <summary>
		/// Records this item as selected and hides the labels. It then builds one hexagon per
		/// submenu entry around the icon and raises onSubMenuToggled(true).
		/// </summary>
		protected virtual void OpenSubmenu()
		{
			if ( selected != null && selected != this )
				selected.Deselect();
			selected = this;

			// While this is true, the item's own hover and tap handlers return early, so the icon
			// stays highlighted under the submenu.
			submenuOpened = true;

			Lables_Hide();

			for ( int i = 0; i < submenuItems.Count; ++i )
			{
				SubmenuItem item = submenuItems[i];

				// For example, with offset 4 and i = 2, j = (2 + 4) % 6 = 0.
				int j = ( i + submenuOffset ) % 6;

				// Each entry hexagon starts hidden with a 0.08 sh pixel correction. Hit tests use
				// the horizontal hexagon shape.
				TexturedRect itemHexo = new TexturedRect()
									.MakeDynamic()
									.SetSprite( atlas[ "submenuHexo"], SpriteSetMode.textureAndSize, 0, 0 )
									.AppendTo( mainIcon )
									.SetOuter( true, parentNode )
									.Style( "left:" + ghostsPositions[j].x + "%;top:" + ghostsPositions[j].y + "%;pixel-correction:0.08,0.08,0.08,0.08#sh;" )
									
									.Hide()
									.SetTestPointType( PointTestType.horizotnalHexogon )
									as TexturedRect;


				// An entry whose sprite has no texture gets neither an icon nor handlers, so it
				// shows as a bare hexagon.
				if ( item.iconSprite.texture != null )
				{
					var icon = new TexturedRect()
										.MakeDynamic()
									.SetSprite( item.iconSprite, SpriteSetMode.textureAndSize, 0, 0 )
									.AppendTo(itemHexo)
									.Style( "center:0px;middle:0px;width:66.19%;height:75.8%;" )
									;
					// Disabled entries are greyed and bound to no handlers, so they cannot be
					// tapped.
					if ( item.isDisabled )
					{
						Color c =  new Color( 0.5f, 0.5f, 0.5f, 1f );
						itemHexo.SetColor( c ).Render_Correction( RMode_Correction.saturation ).saturation = 0;
						icon.SetColor( c ).Render_Correction( RMode_Correction.saturation ).saturation = 0;
					}
					else
					{
						itemHexo
								.OnFingerOver( (s,e) => 
								{
									itemHexo.color = new Color( 0.93f, 0.73f, 0.12f, 1f );
									Helpers.PlayClickSound( SoundActionID.tap_common );
									menu.SetmenuHint( item.title );
								})
								.OnFingerOut( (s,e) => 
								{
									itemHexo.color = new Color( 1f, 1f, 1f, 1f );
									menu.SetmenuHint( null );
								})
								.OnFingerUp( (s,e) => 
								{
									// The submenu closes only after a tap action runs. Tapping an
									// entry with no action leaves it open.
									if ( item.tapAction != null )
									{
										item.tapAction( item );
										RemoveSubMenu();
									}
								});
					}
				}
				// Entries appear 0.03 s apart, so entry 2 shows at 0.06 s. Its correction then
				// shrinks to 0 over 0.19 s.
				new LanteTra.Timer( i * 0.03f, () => 
				{
					itemHexo
							.Show()
							.Animate( 0.19f, new PixrlCorrection( 0 ));
				}, "icon" );

				// Kept so that RemoveSubMenu and CloseSubMenu can remove the hexagon later.
				item.item = itemHexo;
			}

			if ( onSubMenuToggled != null )
				onSubMenuToggled( true );
		}

		public event Action<bool> onSubMenuToggled;

		/// <summary>
		/// Removes every entry hexagon at once, snaps the labels back, clears the highlight and
		/// raises onSubMenuToggled(false).
		/// </summary>
		protected virtual void RemoveSubMenu()
		{
			if ( !submenuOpened )
				return;

			for ( int i = 0; i < submenuItems.Count; ++i )
			{
				SubmenuItem item = submenuItems[i];
				item.item.Remove();
				item.item = null;
			}

			Lables_Show( true );
			submenuOpened = false;
			Highlight_Off();

			if ( onSubMenuToggled != null )
				onSubMenuToggled( false );
		}

		/// <summary>
		/// Animated close used when another item is opened. Each entry waits 0.05 * i s, then
		/// slides to left and top 0 while fading over 0.3 s. With three entries, the last one
		/// starts at 0.1 s and ends at 0.4 s.
		/// </summary>
		protected virtual void CloseSubMenu()
		{
			if ( !submenuOpened )
				return;

			Lables_Show( false );

			Animations.Delay delay = new Animations.Delay();

			for ( int i = 0; i < submenuItems.Count; ++i )
			{
				SubmenuItem item = submenuItems[i];

				item.item.Animate( 0.05f * i, delay )
							.Animate( 0.3f, 
							new Left( 0 ), new Top( 0 ),
							new Animations.Color( new Color( 1, 1, 1, 0 )));

				if ( item.item.firstChild != null )
					item.item.firstChild.Animate( 0.05f * i, delay )
									.FadeOut( 0.2f );
			}
			// submenuOpened stays true until this timer fires, so hover on the item is ignored
			// during the close.
			new Timer( 0.4f, () => 
			{
				submenuOpened = false;
				for ( int i = 0; i < submenuItems.Count; ++i )
				{
					SubmenuItem item = submenuItems[i];
					item.item.Remove();
					item.item = null;
				}
			}, "MenuItem.CloseSubMenu" );
		}

		/// <summary>
		/// Called on the previously selected item. It clears the highlight after the same 0.4 s
		/// that the close animation takes.
		/// </summary>
		void Deselect()
		{
			CloseSubMenu();

			new Timer( 0.4f, () => 
			{
				Highlight_Off();
			}, "MenuItem.Deselect" );
		}

		/// <summary>
		/// The icon starts at zero alpha so that Init can fade it in with mainIcon.
		/// </summary>
		protected void SetIcon( AtlasSprite iconSprite, string title, string desc )
		{
			mainIcon.SetIcon( new TexturedRect()
									.MakeDynamic()
					.SetSprite( iconSprite, SpriteSetMode.textureAndSize, 0, 0 )
					.Style( "center:0px;middle:0px;color:#fff0;" )
					as TexturedRect );
			this.title  .SetText( title, false );
			description .SetText( desc, false );
		}

		/// <summary>
		/// left = true anchors the pin at the right edge and the hexagon at the left. up = true
		/// puts the pin at the top and the hexagon at the bottom. It sets isLeft and gives the item
		/// a random 10 to 39 px correction.
		/// </summary>
		protected void CreatePin( bool left, bool up )
		{
			AtlasSprite sa = atlas[ "pin.connector.slope"];
			isLeft = left;
			if ( left )
			{
				pin .right = new Unit(     0, SUnit.pixel );
				slope.right = new Unit( 0.032f, SUnit.screenHeight );
				loop.pixelSizeCorrect = new StyleRect( 0.185f, 0, 0.080f, 0f, SUnit.screenHeight );
				mainIcon.left = new Unit( 0, SUnit.pixel );
				pixelSizeCorrect = new StyleRect( UnityEngine.Random.Range( 10, 40 ), 0, 0, 0f, SUnit.pixel );
			}
			else
			{
				pin.left = new Unit( 0, SUnit.pixel );
				slope.left = new Unit( 0.0315f, SUnit.screenHeight );
				loop.pixelSizeCorrect = new StyleRect( 0.080f, 0f, 0.184f, 0f, SUnit.screenHeight );
				mainIcon.right = new Unit( 0, SUnit.pixel );
				pixelSizeCorrect = new StyleRect( 0, 0, UnityEngine.Random.Range( 10, 40), 0f, SUnit.pixel );
				// The slope sprite is mirrored horizontally when left is false and vertically when
				// up is true, to match the pin placement.
				sa.FlopU();
			}

			if ( up )
			{
				sa.FlopV();
				pin.top = new Unit( 0 );
				mainIcon.bottom = new Unit( 0 );
				loop.bottom = new Unit( 0.079f, SUnit.screenHeight );
				slope.top = new Unit( 0.038f, SUnit.screenHeight );
			}
			else
			{
				pin.bottom = new Unit( 0 );
				mainIcon.top = new Unit( 0 );
				loop.top = new Unit( 0.079f, SUnit.screenHeight );
				slope.bottom = new Unit( 0.038f, SUnit.screenHeight );
			}

			slope.SetSprite( sa, SpriteSetMode.textureAndSize, 0, 0 );
		}

		/// <summary>
		/// When this is non-null, a tap runs it instead of opening a submenu.
		/// </summary>
		protected Action onActivaton;
		bool submenuOpened = false;
		/// <summary>
		/// Hides an inherited member named menu. The submenu hover handlers send their hints
		/// through this field.
		/// </summary>
		new HexoMenu menu;
		bool isDisabled = false;
		bool eventsBinded = false;
		bool highlight = false;
		/// <summary>
		/// Shared by all instances. It holds the item whose submenu was opened last, and Remove
		/// clears it.
		/// </summary>
		static MenuItem selected;

		/// <summary>
		/// Empty hook that subclasses override to refresh state such as attention marks.
		/// </summary>
		public virtual void Prepare()
		{
		}

		/// <summary>
		/// Clears selected when it points at this item, so the static field does not keep a removed
		/// item.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			if ( selected == this )
				selected = null;
		}
	}
}
