/*
 * A small tile for cloud saving. When closed, it shows an icon and a title. A tap, handled only if
 * the social controller allows cloud saves, animates these away and fades in the content: the sync
 * state, the in-game time since the last cloud save and a save button. Update does nothing until
 * the tile is opened. After that it refreshes the state label when the garage cloud state changes,
 * rewrites the delay text only when the whole-minute count changes, and enables the button only
 * while the cloud save routine is idle. When saves are not allowed, no tap handler is attached and
 * every child is shown desaturated and dimmed.
 */
using System;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;

using DB.Environments;
namespace DB.GUI.MainMenu.Tiles{
public class CloudSaveButton:ButtonShared{
	public CloudSaveButton( Action tapAction ):base( Localization.GetString("garage.burger.cloud.save"), tapAction, TextureSprite.roundBig_Blue ){
		style = "width:0.34sh;";
		label.SetFontSize( new Unit( 0.045f, SUnit.screenHeight ) )
			.style = "top:0.0185sh;";
	}
}
public class CloudSave:Tile{
	/// <summary>
	/// Starts at -1, so the first Update after opening differs from any non-negative minute count
	/// and writes the delay text.
	/// </summary>
	int lastMinuts = -1;
	bool contentOpened = false;

	#region Visuals
	TexturedRect icon;
	TexturedRect titleHolder;

	Element contentHolder;

	Label stateLabel;
	Label saveDelayTime;
	CloudSaveButton saveButton;
	#endregion
	
	const float fadeTime = 0.3f;

	public CloudSave():base(TileSize.small){
		back.SetSprite( atlas["tile.back.cloud"], SpriteSetMode.textureOnly );
		this.titleHolder = new TexturedRect()
			.Style ("width:100%;height:0.0697sh;bottom:0sh;color:#000c;")
			.AppendTo( back ) as TexturedRect;
		var titleLabel = new Label (new ScreenHeight (0.046f), TextAlign.center, TextVAlign.top)
			.SetText (Localization.GetString ("mainMenu.cloud.tile.title"))
			.Style ("width:100%;top:0.005sh;")
			.AppendTo (titleHolder);
			
		icon = new TexturedRect().SetSprite( atlas["icon.cloud"], SpriteSetMode.textureAndSize )
			.Style("center:0.006sh;middle:-0.028sh;").AppendTo( back ) as TexturedRect;

		contentHolder = new Rect()
			.Style("width:100%;height:100%;").AppendTo( back )
			.Hide() as Rect;

		stateLabel = new Label (new ScreenHeight (0.035f), TextAlign.center, TextVAlign.top)
			.SetLineHeight( 0.85f )
			.SetText( string.Empty )
			.Style ("width:100%;height:0.05sh;center:0px;top:0.01sh;")
			.AppendTo (contentHolder) as Label;
		saveDelayTime = new Label (new ScreenHeight (0.045f), TextAlign.center, TextVAlign.top)
			.SetLineHeight( 0.85f )
			.Style ("width:85%;height:0.05sh;center:0px;top:0.05sh;color:#888;")
			.AppendTo (contentHolder) as Label;

		saveButton = new CloudSaveButton( SaveToCLoud )
			.Disable( true )
			.Style("center:0px;top:0.15sh;")
			.AppendTo( contentHolder ) as CloudSaveButton;

		UpdateStateLabel( OwnerGarage.current.cloudState );

		if( Social_Controller.active.cloudSaveAllow ){
			onTap += TapAction;
		}else{
			EachChildren(
				e=>{
					// Saturation 0 greys the child, and the multiply scales its RGB by 0.65 while
					// leaving alpha at 1.
					e.Render_Correction( RMode_Correction.saturation ).saturation = 0;
					e.color *= new UnityEngine.Color(0.65f, 0.65f, 0.65f, 1f);
				},
				true
			);
		}

	}
		private void TapAction(Element pSender, Event pEvent){
			// Opening is one-way. Nothing resets contentOpened, so later taps are ignored.
			if( contentOpened ) return;
			SwitchContent();
		}
		private void SwitchContent(){
			contentOpened = true;
			titleHolder.Animate (fadeTime, new Bottom (-0.1f), new LanteTra.UI.Animations.Color (new UnityEngine.Color (0, 0, 0, 0)) );
			icon.Animate( fadeTime, new Middle(-0.15f), new LanteTra.UI.Animations.Color( new UnityEngine.Color(0,0,0,0) ) );
			// Hides the faded elements once their 0.3 s animation ends, so transparent leftovers
			// are not drawn.
			new Timer( fadeTime, ()=>{
				icon.Hide();
				titleHolder.Hide();
			}, "CloudSave.SwitchContent");
			// The content fade lasts 0.39 s (0.3 × 1.3), a little longer than the fade-out.
			contentHolder.FadeInRecursively( fadeTime*1.3f );
		}
		public virtual void SaveToCLoud(){ OwnerGarage.current.CloudSaveRequest(); }

	#region Update
		CloudSincrinizationState cloudSaveState;
		void UpdateStateLabel(CloudSincrinizationState cloudSaveState){
			this.cloudSaveState = cloudSaveState;
			// Any other state leaves the previous label text in place. The state is still stored,
			// so Update will not call this again until the state changes.
			switch( cloudSaveState ){
				case CloudSincrinizationState.updatingCloudData: stateLabel.SetText( Localization.GetString("garage.burger.cloud.state.check") ); break;
				case CloudSincrinizationState.waitConflictResolve: stateLabel.SetText( Localization.GetString("garage.burger.cloud.state.conflict") ); break;
				case CloudSincrinizationState.upToDate: stateLabel.SetText( Localization.GetString("garage.burger.cloud.state.actual") ); break;
			}
		}

		/// <summary>
		/// Formats a count of seconds and drops the remaining seconds. For example, 90061 gives 1
		/// day, then 3661 gives 1 hour, then 61 gives 1 minute, producing "1 D  01h  01m". Days and
		/// hours appear only when they are non-zero, and minutes always appear.
		/// </summary>
		private string GetGameTimeString(int time){
			int days = time / 86400;
			time %= 86400;
			int hours = time / 60 / 60;
			time %= 60 * 60;
			int minutes = time / 60;
			var sb = new System.Text.StringBuilder(50);
			if( days > 0 ) sb.Append( days ).Append(" D  ");
			if( hours > 0 ) sb.Append( hours.ToString("00") ).Append("h  ");
			sb.Append( minutes.ToString("00") ).Append("m");
			return sb.ToString();
		}

		bool buttonEnabled = false;	
		public override void Update(){
			base.Update();
			if( !contentOpened ) return;

			if( OwnerGarage.current.cloudState != cloudSaveState )
				UpdateStateLabel( OwnerGarage.current.cloudState );
			// The difference between in-game time and the last cloud save stamp is the time that
			// GetGameTimeString formats.
			int time = DB.Progress.Statistics.ingameTime - DB.Progress.MetaData.GameMetaData.cloudSave.lastCloudSave;
			int minuts = time/60;
			if( minuts != lastMinuts ){
				lastMinuts = minuts;
				saveDelayTime.SetText( Localization.GetFormatetString("garage.burger.cloud.saveDesc", GetGameTimeString( time )) ); 
			}
			// Disable is called only when idleness changes, not every frame.
			bool alow = (Social_Controller.active.cloudSaveRoutine == CloudSaveRoutine.idle);
			if( alow != buttonEnabled ){
				buttonEnabled = alow;
				saveButton.Disable( !buttonEnabled );
			}
		}
	#endregion
}}
