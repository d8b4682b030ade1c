/*
 * Shows the cloud sync page of the garage burger menu: a status line, a save button and how much
 * game time has passed since the last cloud save. The constructor lays out the labels and button
 * and fills the status once. After that, Update polls shared state every frame: the garage's cloud
 * state, the game-time statistics and the social controller's save routine. It rewrites a label or
 * toggles the button only when the watched value changes, so repeated frames cost little. Create
 * returns the GooglePlayServiceCloud subclass, which is what the menu pushes.
 */
using System;
using System.Text;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Advanced;

using DB.Environments;
using DB.Progress;

namespace DB.GUI.Garage.Burger
{
    public class CloudSaveContent : ContentHolder
    {
        private Label stateLabel;
        private Label saveDelayTime;
        private CloudSaveButton saveButton;

        /// <summary>
        /// Last state written to stateLabel; Update compares against it so the label is rewritten
        /// only on a change.
        /// </summary>
        private CloudSincrinizationState cloudSaveState;
        /// <summary>
        /// Mirrors the button's enabled flag; it starts false to match the Disable(true) applied
        /// when the button is built.
        /// </summary>
        private bool buttonEnabled = false;
        /// <summary>
        /// Starts at -1, which no real minute count matches, so the first Update always fills
        /// saveDelayTime.
        /// </summary>
        private int lastMinuts = -1;

        public CloudSaveContent( BurgerMenu menu ) : base( menu, true )
        {
            new Label( height: 0.045f.sheight() )
                    .SetText( Localization.GetString( "garage.burger.cloud.state" ) )
                    .Style( "width:85%;height:0.05sh;center:0px;top:0.20sh;color:#888;" )
                    .AppendTo( this );

            stateLabel = (Label)( new Label( 0.05f.sheight(), TextAlign.center ).SetLineHeight( 0.85f )
                                    .SetText( String.Empty )
                                    .Style( "width:85%;height:0.05sh;center:0px;top:0.25sh;" )
                                    .AppendTo( this ) );

            // The button is created disabled; Update enables it only once the social controller's
            // cloud save routine reports idle.
            saveButton = (CloudSaveButton)( new CloudSaveButton( SaveToCLoud )
                                    .Disable( true )
                                    .Style( "center:0px;top:0.6sh;" )
                                    .AppendTo( this ) );

            saveDelayTime = (Label)( new Label( 0.045f.sheight(), TextAlign.center ).SetLineHeight( 0.85f )
                                    .Style( "width:85%;height:0.05sh;center:0px;top:0.70sh;color:#888;" )
                                    .AppendTo( this ) );

            // Fills the status label right away instead of waiting for the first Update; this also
            // sets cloudSaveState so Update does not redo it.
            UpdateStateLabel( OwnerGarage.current.cloudState );

        }
        /// <summary>
        /// Splits a count of seconds into days, hours and minutes. For example, 90061 gives 1 day,
        /// 1 hour and 1 minute, producing "1 D  01h  01m". Remaining seconds are dropped.
        /// </summary>
        private string GetGameTimeString( int time )
        {
            var gameTime = time;
            var days = gameTime / 86400;
            var hours = gameTime % 86400 / 3600;
            var minutes = ( gameTime % 86400 % 3600 ) / 60;

            var strBuilder = new StringBuilder( 50 );

            // Zero days are left out entirely. For example, 7200 seconds yields "02h  00m".
            if( days > 0 )
            {
                strBuilder.Append( days ).Append( " D  " );
            }
            // Zero hours are also left out, even when days are shown. For example, 86520 yields "1
            // D  02m". Minutes are always printed, padded to two digits.
            if( hours > 0 )
            {
                strBuilder.Append( hours.ToString( "00" ) ).Append( "h  " );
            }
            strBuilder.Append( minutes.ToString( "00" ) ).Append( "m" );

            return strBuilder.ToString();
        }

        /// <summary>
        /// Virtual, so a subclass can route the tap elsewhere; this version asks the current garage
        /// to start a cloud save.
        /// </summary>
        public virtual void SaveToCLoud()
        {
            OwnerGarage.current.CloudSaveRequest();
        }

        /// <summary>
        /// Records the state even when it matches no case below. For such a state the label keeps
        /// its previous text.
        /// </summary>
        private void UpdateStateLabel( CloudSincrinizationState cloudSaveState )
        {
            this.cloudSaveState = cloudSaveState;
            switch( cloudSaveState )
            {
                case CloudSincrinizationState.updatingCloudData:
                    stateLabel.SetText( Localization.GetString( "garage.burger.cloud.state.check" ) );
                    break;
                case CloudSincrinizationState.waitConflictResolve:
                    stateLabel.SetText( Localization.GetString( "garage.burger.cloud.state.conflict" ) );
                    break;
                case CloudSincrinizationState.upToDate:
                    stateLabel.SetText( Localization.GetString( "garage.burger.cloud.state.actual" ) );
                    break;
            }
        }

        /// <summary>
        /// Runs every frame and does three independent checks, each acting only on a change.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if( OwnerGarage.current.cloudState != cloudSaveState )
            {
                UpdateStateLabel( OwnerGarage.current.cloudState );
            }

            // Elapsed game time since the last cloud save, in seconds, as the 60, 3600 and 86400
            // divisors imply.
            var delay = Statistics.ingameTime - DB.Progress.MetaData.GameMetaData.cloudSave.lastCloudSave;
            var minuts = delay / 60;
            // Compares whole minutes, so the formatted text is rebuilt at most once per game
            // minute.
            if( minuts != lastMinuts )
            {
                lastMinuts = minuts;

                saveDelayTime.SetText( Localization.GetFormatetString( "garage.burger.cloud.saveDesc", GetGameTimeString( delay ) ) );
            }

            // The button is usable only while no cloud save routine is running, which prevents a
            // second request during a save.
            var enable = Social_Controller.active.cloudSaveRoutine == CloudSaveRoutine.idle;
            if( enable != buttonEnabled )
            {
                buttonEnabled = enable;
                saveButton.Disable( !buttonEnabled );
            }
        }

        /// <summary>
        /// Callers use this factory instead of the constructor; it always returns a
        /// GooglePlayServiceCloud.
        /// </summary>
        public static CloudSaveContent Create( BurgerMenu menu )
        {
            return new GooglePlayServiceCloud( menu );
        }
    }
}
