/*
 * Builds the garage's bottom navigation bar and a free-chest widget on top of a small toolkit base
 * class. Toolkit gives each screen tool a full-screen container and an activated/removed state.
 * BottomBar lays out seven icon buttons with labels on a holder and a textured strip on a separate
 * background, so the two can animate apart. It greys out buttons whose progress flags are off and
 * fades small badges on three buttons in and out as game events arrive. Activation and
 * Deactivation slide the bar in or out and switch the chest, actions and quest widgets on or off;
 * FreeChest shows either a ready chest or a live cooldown countdown.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UI = LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Color = UnityEngine.Color;

namespace DB.GUI.Garage
{
	/// <summary>
	/// Base for garage screen tools; subclasses supply StopRendering and may override the lifecycle
	/// hooks, calling the base versions to keep the activated flag and container visibility in
	/// step.
	/// </summary>
	public abstract class Toolkit
	{
		public readonly UI.Rect container;

		/// <summary>
		/// The container is created on the root at full size in the constructor, so every toolkit
		/// has it before any hook runs.
		/// </summary>
		public Toolkit()
		{
			container = new Rect().
				Style("width:100%;height:100%;").
				SetObstruct(false).
				AppendToRoot() as Rect;
		}

		bool _activated;
		public bool activated { get { return _activated; } }

		/// <summary>
		/// Only sets the flag and shows the container; onComplited is never invoked here, so an
		/// override that needs a completion callback must call it itself, as BottomBar does from
		/// its animation sequence.
		/// </summary>
		public virtual void Activation ( Action onComplited )
		{
			_activated = true;
			container.Show();
		}

		public virtual void Deactivation ( Action onComplited )
		{
			_activated = false;
			container.Hide();
		}

		public virtual void Update ()
		{ }

		/// <summary>
		/// Default answer is always true, so a toolkit without an override can always be
		/// deactivated.
		/// </summary>
		public virtual bool TryDeactivate ()
		{
			return true;
		}

		public abstract bool StopRendering ();

		bool _removed;
		public bool removed { get { return _removed; } }
		/// <summary>
		/// Sets the removed flag before removing the container, so the flag already reads true
		/// during the container's removal.
		/// </summary>
		public virtual void Remove ()
		{
			_removed = true;
			container.Remove();
		}
	}

	/// <summary>
	/// Index order of buttons and labels is shared by EnableButtons, the badge placement and the
	/// Activation sequence; reordering one means reordering all of them.
	/// </summary>
	public class BottomBar : Toolkit
	{
		UI.Rect backgorund;
		UI.Rect holder;

		UI.Element[] buttons;
		UI.Label[] labels;

		/// <summary>
		/// Points at the most recently constructed bar; the constructor overwrites it on each new
		/// instance.
		/// </summary>
		public static BottomBar current;

		/// <summary>
		/// Two label materials that differ only in tint: white for enabled labels, 50% grey for
		/// disabled ones; labels swap between them as shared materials.
		/// </summary>
		UnityEngine.Material availableLabel;
		UnityEngine.Material unavailableLabel;

		FreeChest freeChestHolder;

		Actions.ActionsHolder actionsHolder;

		Quests.ShortcutHolder questHolder;

		/// <summary>
		/// Badges drawn on the character, upgrade and storage buttons; they start hidden and are
		/// faded by the Check*Sign methods.
		/// </summary>
		UI.TexturedRect signCharacter;
		UI.TexturedRect signUpgrade;
		UI.TexturedRect signStorage;

		/// <summary>
		/// The three side widgets are created first and are only toggled later by Activation and
		/// Deactivation.
		/// </summary>
		public BottomBar( Controllers.OwnerGarage garageEnv )
		{
			current = this;

			freeChestHolder = new FreeChest();
			actionsHolder = new DB.GUI.Garage.Actions.ActionsHolder();
			questHolder = new Quests.ShortcutHolder();

			// holder carries the buttons and labels while backgorund carries the strip, with
			// identical styles, so each can slide on its own.
			holder = new Rect().
				SetName( "bottomBarHolder" ).
				Style( "bottom:0sh;center:0px;width:1.28sh;height:0.182sh;" ).
				AppendToRoot() as Rect;



			backgorund = new Rect().
				SetName( "bottomBarBack" ).
				Style( "bottom:0sh;center:0px;width:1.28sh;height:0.182sh;" ).
				AppendToRoot() as Rect;

			var shared = UI.Atlas.Get( "shared" );

			var atlas = UI.Atlas.Get( "garage" );
			var loop = atlas[ "botbar.loop" ];

			// The material of the middle strip is kept so the left and right caps below reuse the
			// same material instead of making their own.
			var backMaterial = new UI.TexturedRect().
				SetSprite( loop, SpriteSetMode.textureAndSize ).
				Style(
					"z-index:1;" +
					"left:0px;" +
					"bottom:0.0sh;" +
					"width:100%;"
				).
				AppendTo( backgorund ).
				SetName( "back_0" ).
				SetOuter( true, null ).
				GetMaterial();

			// Narrow screens stretch the strip to full width with no caps; for example 4:3 gives
			// 1.33 and takes this branch, while 16:9 gives 1.78 and gets a fixed
			// 1.28-screen-height strip with caps placed just outside both edges.
			if ( UI.GUI.active.aspectRation < 1.4f ) // 3:2
			{
				backgorund.width = new Percent( 100f );
			}
			else
			{
				backgorund.width = new ScreenHeight( 1.28f );

				var left = atlas[ "botbar.left" ];
				new UI.TexturedRect( backMaterial ).
					SetSprite( left, SpriteSetMode.textureAndSize ).
					Style(
						"z-index:0;" +
						"right:100%;" +
						"bottom:0px;"
					).
					AppendTo( backgorund ).
					SetName( "back_left" ).
					SetOuter( true, null );

				var right = atlas[ "botbar.right" ];
				new UI.TexturedRect( backMaterial ).
					SetSprite( right, SpriteSetMode.textureAndSize ).
					Style(
						"z-index:0;" +
						"left:100%;" +
						"bottom:0px;"
					).
					AppendTo( backgorund ).
					SetName( "back_right" ).
					SetOuter( true, null );
			}


			// Seven buttons: character, upgrade, cars, dealer, storage, shop, race; this order is
			// what EnableButtons' parameters follow.
			buttons = new UI.Element[ 7 ];

			buttons[ 0 ] = new UI.TexturedRect().
				SetSprite( atlas[ "bottom.icon.character" ], SpriteSetMode.textureAndSize ).
				Style( "z-index:5;left:0.0157sh;bottom:0.0460sh;" ).
				AppendTo( holder ).
				SetName( "char" ).
				AddBehaviour<BottomBar_Icons>( () => {
					
					// Buttons that push a toolkit check allowToolkitChange first, so a tap while a
					// change is not allowed does nothing; dealer, shop and race below skip this
					// check.
					if ( garageEnv.allowToolkitChange )
					{
						garageEnv.PushToolkit( new Menu_Character( garageEnv.environment ) );
					}
				} );

			buttons[ 1 ] = new UI.TexturedRect().
				SetSprite( atlas[ "bottom.icon.upgrade" ], SpriteSetMode.textureAndSize ).
				Style( "z-index:5;left:0.1736sh;bottom:0.0460sh;" ).
				AppendTo( holder ).
				SetName( "upgrade" ).
				AddBehaviour<BottomBar_Icons>( () => {
					
					if ( garageEnv.allowToolkitChange )
					{
						garageEnv.PushToolkit( new Menu_Car( garageEnv.environment ) );
					}
				} );

			buttons[ 2 ] = new UI.TexturedRect().
				SetSprite( atlas[ "bottom.icon.cars" ], SpriteSetMode.textureAndSize ).
				Style( "z-index:5;left:0.3710sh;bottom:0.0460sh;" ).
				AppendTo( holder ).
				SetName( "cars" ).
				AddBehaviour<BottomBar_Icons>( () => {
					
					if ( garageEnv.allowToolkitChange )
					{
						garageEnv.PushToolkit( new DB.GUI.Garage.Cars.CarsTool() );
					}
				} );

			buttons[ 3 ] = new UI.TexturedRect().
				SetSprite( atlas[ "bottom.icon.dealer" ], SpriteSetMode.textureAndSize ).
				Style( "z-index:5;left:0.5644sh;bottom:0.0460sh;" ).
				AppendTo( holder ).
				SetName( "dealer" ).
				AddBehaviour<BottomBar_Icons>( () => {
					
					LanteTra.Environment.PushEnvironment( new DB.Environments.Autosalon() );
				} );

			buttons[ 4 ] = new UI.TexturedRect().
				SetSprite( atlas[ "bottom.icon.storage" ], SpriteSetMode.textureAndSize ).
				Style( "z-index:5;left:0.745sh;bottom:0.0460sh;" ).
				AppendTo( holder ).
				SetName( "storage" ).
				AddBehaviour<BottomBar_Icons>( () => {
					
					if ( garageEnv.allowToolkitChange )
					{
						garageEnv.PushToolkit( new DB.GUI.Garage.Storage.StorageTB( garageEnv.environment ) );
					}
				} );

			buttons[ 5 ] = new UI.TexturedRect().
				SetSprite( atlas[ "bottom.icon.shop" ], SpriteSetMode.textureAndSize ).
				Style( "z-index:5;left:0.93sh;bottom:0.0460sh;" ).
				AppendTo( holder ).
				SetName( "shop" ).
				AddBehaviour<BottomBar_Icons>( () => {
					
					DB.GUI.PremiumShop.Shop.OpenShop( DB.GUI.PremiumShop.ShopPartition.gold );
				} );

			buttons[ 6 ] = new UI.TexturedRect().
				SetSprite( atlas[ "bottom.icon.race" ], SpriteSetMode.textureAndSize ).
				Style( "z-index:5;left:1.1sh;bottom:0.0460sh;" ).
				AppendTo( holder ).
				SetName( "race" ).
				AddBehaviour<BottomBar_Icons>( () => {
					
					LanteTra.Environment.PushEnvironment( new DB.Environments.MapViewNew() );
				} );


			// Each badge is appended to its button rather than to the holder, so it follows the
			// button's slide and fade animations.
			signCharacter = new UI.TexturedRect().
				SetSprite( shared[ "upgrade.small" ], SpriteSetMode.textureAndSize ).
				Style( "right:-0.005sh;top:-0.005sh;" ).
				AppendTo( buttons[ 0 ] ).
				SetOuter( true, null ).
				Hide() as UI.TexturedRect;

			signUpgrade = new UI.TexturedRect().
				SetSprite( shared[ "upgrade.small" ], SpriteSetMode.textureAndSize ).
				Style( "right:-0.005sh;top:-0.005sh;" ).
				AppendTo( buttons[ 1 ] ).
				SetOuter( true, null ).
				Hide() as UI.TexturedRect;

			signStorage = new UI.TexturedRect().
				SetSprite( shared[ "upgrade.small" ], SpriteSetMode.textureAndSize ).
				Style( "right:-0.005sh;top:-0.005sh;" ).
				AppendTo( buttons[ 4 ] ).
				SetOuter( true, null ).
				Hide() as UI.TexturedRect;

			UI.Font font = UI.Font.Get();
			// One keyword array is assigned to both label materials, so they run the same shader
			// variant and differ only in colour.
			var keywords = new string[] {
									"SGUI_CORRECTION_SATURATION_OFF",
									"SGUI_MESH_COLOR_OFF",
									"SGUI_CLIP_NONE",
									"SGUI_TINT_MULTIPLAY",
									"SGUI_VETREX_PROCESS_NONE",
									"SGUI_STENCIL_OFF"
								};

			// Crop bounds of 0 to 2000 vertically and 0 to 4000 horizontally are set on both
			// materials, so neither clips labels in normal use.
			availableLabel = new UnityEngine.Material( UI.Label.sdfShaderNormal );
			availableLabel.SetTexture( "_MainTex", font.fontTexture );
			availableLabel.SetFloat( "_Smooth", 0.06f );
			availableLabel.SetFloat( "_Threshold", 0.5f );
			availableLabel.SetColor( "_Color", new Color( 1f, 1f, 1f, 1f ) );
			availableLabel.SetFloat( "_BotCrop", 2000 );
			availableLabel.SetFloat( "_TopCrop", 0f );
			availableLabel.SetFloat( "_LeftCrop", 0f );
			availableLabel.SetFloat( "_RightCrop", 4000 );
			availableLabel.shaderKeywords = keywords;

			unavailableLabel = new UnityEngine.Material( UI.Label.sdfShaderNormal );
			unavailableLabel.SetTexture( "_MainTex", font.fontTexture );
			unavailableLabel.SetFloat( "_Smooth", 0.06f );
			unavailableLabel.SetFloat( "_Threshold", 0.5f );
			unavailableLabel.SetColor( "_Color", new Color( 0.5f, 0.5f, 0.5f, 1f ) );
			unavailableLabel.SetFloat( "_BotCrop", 2000 );
			unavailableLabel.SetFloat( "_TopCrop", 0f );
			unavailableLabel.SetFloat( "_LeftCrop", 0f );
			unavailableLabel.SetFloat( "_RightCrop", 4000 );
			unavailableLabel.shaderKeywords = keywords;

			// Labels are positioned independently of the buttons, at left offsets close to each
			// icon's, so moving an icon means moving its label too.
			labels = new UI.Label[ 7 ];

			labels[ 0 ] = new UI.Label(
				font,
				new Unit( 0.029f, SUnit.screenHeight ),
				TextAlign.center,
				TextVAlign.top,
				availableLabel
				).
				SetLineHeight( 1f ).
				SDF_SetThreshold( 0.21f, 0.48f ).
				SetText( Localization.GetString( "bottomBar.lables.character" ) ).
				Style( "width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:-0.0095sh;z-index:10;" ).
				AppendTo( holder ) as UI.Label;

			labels[ 1 ] = new UI.Label(
				font,
				new Unit( 0.029f, SUnit.screenHeight ),
				TextAlign.center,
				TextVAlign.top,
				availableLabel
				).
				SetLineHeight( 1f ).
				SDF_SetThreshold( 0.21f, 0.48f ).
				SetText( Localization.GetString( "bottomBar.lables.upgrade" ) ).
				Style( "width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:0.1640sh;z-index:10;" ).
				AppendTo( holder ) as UI.Label;

			labels[ 2 ] = new UI.Label(
				font,
				new Unit( 0.029f, SUnit.screenHeight ),
				TextAlign.center,
				TextVAlign.top,
				availableLabel
				).
				SetLineHeight( 1f ).
				SDF_SetThreshold( 0.21f, 0.48f ).
				SetText( Localization.GetString( "bottomBar.lables.cars" ) ).
				Style( "width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:0.358sh;z-index:10;" ).
				AppendTo( holder ) as UI.Label;

			labels[ 3 ] = new UI.Label(
				font,
				new Unit( 0.029f, SUnit.screenHeight ),
				TextAlign.center,
				TextVAlign.top,
				availableLabel
				).
				SetLineHeight( 1f ).
				SDF_SetThreshold( 0.21f, 0.48f ).
				SetText( Localization.GetString( "bottomBar.lables.dealer" ) ).
				Style( "width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:0.541sh;z-index:10;" ).
				AppendTo( holder ) as UI.Label;

			labels[ 4 ] = new UI.Label(
				font,
				new Unit( 0.029f, SUnit.screenHeight ),
				TextAlign.center,
				TextVAlign.top,
				availableLabel
				).
				SetLineHeight( 1f ).
				SDF_SetThreshold( 0.21f, 0.48f ).
				SetText( Localization.GetString( "bottomBar.lables.storage" ) ).
				Style( "width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:0.727sh;z-index:10;" ).
				AppendTo( holder ) as UI.Label;

			labels[ 5 ] = new UI.Label(
				font,
				new Unit( 0.029f, SUnit.screenHeight ),
				TextAlign.center,
				TextVAlign.top,
				availableLabel
				).
				SetLineHeight( 1f ).
				SDF_SetThreshold( 0.21f, 0.48f ).
				SetText( Localization.GetString( "bottomBar.lables.shop" ) ).
				Style( "width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:0.907sh;z-index:10;" ).
				AppendTo( holder ) as UI.Label;

			labels[ 6 ] = new UI.Label(
				font,
				new Unit( 0.029f, SUnit.screenHeight ),
				TextAlign.center,
				TextVAlign.top,
				availableLabel
				).
				SetLineHeight( 1f ).
				SDF_SetThreshold( 0.21f, 0.48f ).
				SetText( Localization.GetString( "bottomBar.lables.race" ) ).
				Style( "width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:1.095sh;z-index:10;" ).
				AppendTo( holder ) as UI.Label;



			// Badges and enabled states are computed once here; afterwards they change only
			// through the event handlers below and Activation.
			CheckSigns();

			EnableAvailableButton();

			// Each of these event handlers refreshes only the badge tied to that event, not the
			// whole bar.
			Events.Manager.onCharacterPerkPointsChanged += e =>  {
				CheckCharacterSign();
			};

			Events.Manager.onCarAvailableTuningChanged += e => {
				CheckUpgradeSign();
			};

			Events.Manager.onProgressChanged += Manager_onProgressChanged;

			Events.Manager.onChest_AddedToStorage += e => {
				CheckStorageSign();
			};

			Events.Manager.onChest_Opened += e => {
				CheckStorageSign();
			};
		}

		/// <summary>
		/// Only the dealer flag triggers a refresh here; EnableAvailableButton then re-reads every
		/// partition flag, not just the one that changed.
		/// </summary>
		void Manager_onProgressChanged( Events.Common_ProgressChanged evnt )
		{
			switch ( evnt.flag )
			{
				case Progress.ProgressFlag.partition_available_dealer:
					EnableAvailableButton();
					break;
			}
		}

		/// <summary>
		/// Fades in over 0.4 s when perk skills are available and out over 0.2 s otherwise.
		/// </summary>
		void CheckCharacterSign ()
		{
			bool sign = false;
			if ( Progress.Perk.HaveAvailableSkills() )
			{
				sign = true;
			}

			if ( sign )
			{
				signCharacter.FadeIn( 0.4f );
			}
			else
			{
				signCharacter.FadeOut( 0.2f );
			}
		}

		void CheckUpgradeSign ()
		{
			bool sign = false;
			// With no selected car there is no badge; otherwise any non-zero bit in the upgrade
			// mask shows it.
			if ( DB.Cars.Car.selected != null &&
				DB.Cars.Car.selected.GetAvailableUpgrades() != 0UL )
			{
				sign = true;
			}

			if ( sign )
			{
				signUpgrade.FadeIn( 0.4f );
			}
			else
			{
				signUpgrade.FadeOut( 0.2f );
			}
		}

		void CheckStorageSign()
		{
			bool sign = false;
			// The storage badge follows whether any chest action is available.
			if ( Chest.Chest.ActionAvailable() )
			{
				sign = true;
			}

			if ( sign )
			{
				signStorage.FadeIn( 0.4f );
			}
			else
			{
				signStorage.FadeOut( 0.2f );
			}
		}

		void CheckSigns ()
		{
			CheckCharacterSign();
			CheckUpgradeSign();
			CheckStorageSign();
		}

		/// <summary>
		/// Can only show badges: a false argument leaves that badge as it is and never hides it.
		/// </summary>
		public void ForseSing ( bool character = false, bool upgades = false, bool storage = false )
		{
			if ( character )
			{
				signCharacter.FadeIn( 0.2f );
			}

			if ( upgades )
			{
				signUpgrade.FadeIn( 0.2f );
			}

			if ( storage )
			{
				signStorage.FadeIn( 0.2f );
			}
		}

		/// <summary>
		/// Every parameter defaults to false, so a call without arguments disables all seven
		/// buttons. A disabled button ignores events and is tinted grey, and its label switches to
		/// the grey material.
		/// </summary>
		public void EnableButtons ( bool pers = false, bool upgrades = false, bool cars = false,
									bool dealer = false, bool storage = false, bool shop = false, bool race = false )
		{
			buttons[ 0 ].IgnoreEvents( !pers ).
				color = pers ? Color.white : Color.gray;

			buttons[ 1 ].IgnoreEvents( !upgrades ).
				color = upgrades ? Color.white : Color.gray;

			buttons[ 2 ].IgnoreEvents( !cars ).
				color = cars ? Color.white : Color.gray;

			buttons[ 3 ].IgnoreEvents( !dealer ).
				color = dealer ? Color.white : Color.gray;

			buttons[ 4 ].IgnoreEvents( !storage ).
				color = storage ? Color.white : Color.gray;

			buttons[ 5 ].IgnoreEvents( !shop ).
				color = shop ? Color.white : Color.gray;

			buttons[ 6 ].IgnoreEvents( !race ).
				color = race ? Color.white : Color.gray;

			labels[ 0 ].SetSharedMaterial( pers ? availableLabel : unavailableLabel );
			labels[ 1 ].SetSharedMaterial( upgrades ? availableLabel : unavailableLabel );
			labels[ 2 ].SetSharedMaterial( cars ? availableLabel : unavailableLabel );
			labels[ 3 ].SetSharedMaterial( dealer ? availableLabel : unavailableLabel );
			labels[ 4 ].SetSharedMaterial( storage ? availableLabel : unavailableLabel );
			labels[ 5 ].SetSharedMaterial( shop ? availableLabel : unavailableLabel );
			labels[ 6 ].SetSharedMaterial( race ? availableLabel : unavailableLabel );
		}

		/// <summary>
		/// Cars, storage and shop are always enabled; the other four follow their progress flags.
		/// </summary>
		public void EnableAvailableButton()
		{
			EnableButtons(
				Progress.GameProgress.GetFlag( Progress.ProgressFlag.partition_available_character ),
				Progress.GameProgress.GetFlag( Progress.ProgressFlag.partition_available_upgrade ),
				true,
				Progress.GameProgress.GetFlag( Progress.ProgressFlag.partition_available_dealer ),
				true,
				true,
				Progress.GameProgress.GetFlag( Progress.ProgressFlag.partition_available_race )
				);
		}





		public override bool StopRendering ()
		{
			return false;
		}

		/// <summary>
		/// The base call runs first so activated is true and the container is shown before the
		/// staggered animation begins.
		/// </summary>
		public override void Activation ( Action onComplited )
		{
			base.Activation( onComplited );

			backgorund.Show();
			holder.Show();

			// Each queued step waits 0.07 s and animates one button back to bottom 0.046, matching
			// its styled position.
			var seq = new ActionSequence( 5, true );
			{
				for ( int i = 0; i < buttons.Length; i++ )
				{
					int i1 = i;
					seq.Add(
						0.07f,
						() => {

							var button = buttons[ i1 ];

							button.Animate(
								0.25f,
								new Bottom( 0.046f ),
								new UI.Animations.Color( button.notGeneratingEvent ? UnityEngine.Color.gray : UnityEngine.Color.white )
								);

							// The background starts sliding up when the third button starts, so
							// the strip arrives while the icons are still rising.
							if ( i1 == 2 )
							{
								backgorund.Animate(
									0.3f,
									new Bottom( 0 )
									);
							}
						}
					);
				}
			}

			// The completion callback runs 0.25 s after the last button step is queued.
			seq.Add(
				0.25f,
				() => {
					onComplited();
				} );

			// Badges are rechecked because events may have been missed while they were hidden
			// during deactivation.
			CheckSigns();

			// Re-enables input that Deactivation turned off.
			holder.IgnoreEvents( false );

			freeChestHolder.Enable();
			actionsHolder.Enable();
			questHolder.Enable();
		}

		public override void Deactivation ( Action onComplited )
		{
			// Input is disabled first so taps during the exit animation cannot trigger any button.
			holder.IgnoreEvents( true );

			// The strip moves down by its own height of 0.182, leaving the screen; onComplited is
			// tied to this animation, not to the button sequence.
			backgorund.Animate(
				0.4f,
				() => {
					backgorund.Hide();
					onComplited();
				},
				new Bottom( -0.182f )
				);

			var seq = new ActionSequence( 5, true );
			{
				for ( int i = 0; i < buttons.Length; i++ )
				{
					int i1 = i;
					seq.Add(
						0.07f,
						() => {

							var button = buttons[ i1 ];

							button.Animate(
								0.25f,
								new Bottom( -0.080f ),
								new UI.Animations.Color( new Color( 1f, 1f, 1f, 0f ) )
								);
						} );
				}
			}

			// Only badges currently visible are faded out.
			if ( signCharacter.realVisible )
			{
				signCharacter.FadeOut( 0.3f );
			}
			if ( signUpgrade.realVisible )
			{
				signUpgrade.FadeOut( 0.3f );
			}
			if ( signStorage.realVisible )
			{
				signStorage.FadeOut( 0.3f );
			}

			seq.Add(
				0.3f,
				() => {

					// base.Deactivation at the end clears activated synchronously, so when this
					// step fires the holder is hidden unless Activation ran again in the meantime.
					if ( !activated )
					{
						holder.Hide();
					}
				} );

			freeChestHolder.Desable();
			actionsHolder.Desable();
			questHolder.Desable();

			// Runs last, after all animations are queued, so the flag is already false by the time
			// the queued steps execute.
			base.Deactivation( onComplited );
		}


		/// <summary>
		/// Hover feedback and tap handling shared by all seven icons.
		/// </summary>
		public class BottomBar_Icons : ElementBehaviour
		{
			public BottomBar_Icons()
			{ }

			/// <summary>
			/// Without an action the icon still gets hover feedback and the click sound, but a tap
			/// does nothing else.
			/// </summary>
			public override void AddToElement ( Element sender )
			{
				AddToElement( sender, null );
			}

			public override void AddToElement ( Element sender, Action action )
			{
				sender.
					OnFingerOver( ( s, e ) => {

						// Stopping the running animation first lets hover tints interrupt a slide
						// or fade in progress instead of queuing behind it.
						s.
						StopAnimation( false ).
						Animate(
							0.1f,
							new UI.Animations.Color( new Color( 1f, 0.8f, 0.8f ) ),
							new PixrlCorrection( -5 )
						);
					} ).
					OnFingerOut( ( s, e ) =>
					{
						var fs = ( e.addParams as FingerTouchState );
						{
							s.
							StopAnimation( false ).
							Animate(
								0.1f,
								new UI.Animations.Color( Color.white ),
								new PixrlCorrection( 0 )
							);
						}
					} ).
					OnFingerUp( ( s, e ) =>
					{
						// The click sound plays on every finger-up, even when no action was
						// supplied.
						if ( action != null )
						{
							action();
						}
						SoundManager.PlayIntarface( "shared.bottom_menu_click" );
					} );
			}
		}
	}

	/// <summary>
	/// Free chest widget in the top-right corner showing either a ready chest with a flare or a
	/// cooldown countdown.
	/// </summary>
	public class FreeChest : UI.Rect
	{
		UI.TexturedRect chestRect;
		UI.Atlas garageAtlas;
		UI.Label label;

		bool chestReady;
		bool freeChestAvailable;

		Vector2 flareOffset;
		UI.TexturedRect flareTexture;

		/// <summary>
		/// Last cooldown value written to the label, used so the text is rebuilt only when the
		/// second changes.
		/// </summary>
		int lastSecondValue;

		public FreeChest()
		{
			Style( "width:0.2026sh;height:0.23sh;top:0.12sh;right:0.0302sh;" ).
				AppendToRoot();

			garageAtlas = UI.Atlas.Get( "garage" );


			chestRect = new UI.TexturedRect().
				Style( "center:0px;bottom:0.0605sh;" ).
				AppendTo( this ) as UI.TexturedRect;

			label = new UI.Label(
				new Unit( 0.047f, SUnit.screenHeight ),
				TextAlign.center,
				TextVAlign.top
				).
				SDF_Effect_DropShadow( Color.black, 0.06f, 1f, Vector2.zero ).
				SetColorFilling( Color.white, new Color( 0.55f, 0.75f, 0.98f ), FontColorFilling.verticalGradient ).
				Style( "width:100%;height:0.06sh;bottom:0.0sh;" ).
				AppendTo( this ) as UI.Label;

			flareTexture = new TexturedRect().
				SetTexture( Resources.Load<Texture2D>( "texture/gui/flow/free_chest_ready_source" ) ).
				Render_Mask( RMode_Mask.motion ).
				SetMotionTexture( Resources.Load<Texture2D>( "texture/gui/flow/free_chest_ready_flow" ) ).
				Style( "width:0.24sh;height:0.12sh;top:-0.03sh;left:-0.02sh;z-index:10;" ).
				SetOuter( true, null ).
				AppendTo( this ) as UI.TexturedRect;

			// A non-zero cooldown means the chest is waiting: closed sprite, empty label and no
			// flare; zero means it can be opened now.
			if ( Chest.Chest.GetFreeCooldown() != 0 )
			{
				chestRect.SetSprite( garageAtlas[ "chest.closed" ], SpriteSetMode.textureAndSize );
				label.SetText( string.Empty );

				flareTexture.Hide();
			}
			else
			{
				chestRect.SetSprite( garageAtlas[ "chest.opend" ], SpriteSetMode.textureAndSize );
				label.SetText( Localization.GetString( "chests.free.ready" ) );
				chestReady = true;
			}

			onTap += Tap;

			Events.Manager.onChest_FreeChanged += FreeChestStateChanged;

			// The widget is only kept visible once the progress flag is set; until then it is
			// hidden, listens for the flag and ignores Enable and Desable.
			freeChestAvailable = true;
			if ( !Progress.GameProgress.GetFlag( Progress.ProgressFlag.freeChestAvailable ) )
			{
				Events.Manager.onProgressChanged += ProgressFlagChanged;

				Hide();
				freeChestAvailable = false;
			}
		}

		/// <summary>
		/// Flags other than freeChestAvailable are ignored.
		/// </summary>
		void ProgressFlagChanged( Events.Common_ProgressChanged evnt )
		{
			switch ( evnt.flag )
			{
				case Progress.ProgressFlag.freeChestAvailable:
					Show();
					freeChestAvailable = true;
					break;
			}
		}

		public void Desable()
		{
			if ( !freeChestAvailable )
			{
				return;
			}

			// Slides out to -0.21, beyond its own 0.2026 width, then hides.
			Animate(
				0.3f,
				() => { Hide(); },
				new Right( -0.21f ) );
		}

		public void Enable()
		{
			if ( !freeChestAvailable )
			{
				return;
			}

			Show();
			// Slides back to 0.0302, the right offset from its style.
			Animate( 0.3f, new Right( 0.0302f ) );
		}

		/// <summary>
		/// Opened switches to the ready look; otherwise the chest closes and the countdown resumes
		/// from Update. A toast appears only when the widget isn't visible, so the player still
		/// learns the chest is ready.
		/// </summary>
		void FreeChestStateChanged( Events.Chests_FreeStateChanged evnt )
		{
			if ( evnt.opened )
			{
				chestRect.SetSprite( garageAtlas[ "chest.opend" ], SpriteSetMode.textureAndSize );
				label.SetText( Localization.GetString( "chests.free.ready" ) );
				chestReady = true;

				flareTexture.Show();

				if ( !realVisible )
				{
					ToastMessage.Create( Localization.GetString( "chests.free.onReady" ), ToastIcon.chests );
				}
			}
			else
			{
				chestReady = false;

				chestRect.SetSprite( garageAtlas[ "chest.closed" ], SpriteSetMode.textureAndSize );

				flareTexture.Hide();
			}
		}

		/// <summary>
		/// Taps while the cooldown is running are ignored; otherwise the free chest is opened, the
		/// cooldown is reset and the event is logged.
		/// </summary>
		void Tap( Element e, UI.Event evnt )
		{
			if ( Chest.Chest.GetFreeCooldown() != 0 )
			{
				return;
			}

			Chest.Chest.Create( Chest.ChestType.free, -1, -1 ).Open( Chest.OpenChestSource.freeChest, null );
			Chest.Chest.ResetCooldown();

			Metrics.LogEvent( "chests.free.open" );
		}

		public override void Update ()
		{
			base.Update();

			// The flare scrolls at 0.2 per second and wraps at 1, so one cycle takes five seconds.
			flareOffset += new Vector2( 0, Time.deltaTime * 0.2f );
			if ( flareOffset.y > 1 )
				flareOffset.y = 0;

			flareTexture.SetMotionOffset( flareOffset );

			// While the chest is ready the label keeps the ready text, so the countdown is
			// skipped.
			if ( chestReady )
			{
				return;
			}

			int fullSecond = Chest.Chest.GetFreeCooldown();

			if ( lastSecondValue == fullSecond )
			{
				return;
			}

			lastSecondValue = fullSecond;

			// Splits the remaining seconds into H:M:S; for example 3725 gives 1 hour, 125 % 60 = 5
			// seconds and 125 / 60 = 2 minutes, shown as "01:02:05".
			int hours = fullSecond / 3600;
			int minutes = ( fullSecond % 3600 ) / 60;
			int seconds = ( fullSecond % 3600 ) % 60;

			label.SetText( string.Format( "{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds ) );
		}

		/// <summary>
		/// Unsubscribes both handlers; removing ProgressFlagChanged when it was never added has no
		/// effect on a C# event.
		/// </summary>
		public override void Remove ()
		{
			base.Remove();

			Events.Manager.onProgressChanged -= ProgressFlagChanged;
			Events.Manager.onChest_FreeChanged -= FreeChestStateChanged;
		}
	}
}
