/*
 * Asks whether to leave painting while an unsaved paint preview exists, offering go away and stay
 * buttons. The partition index picks the message: 0 for body, 1 and 2 for wheels. While open, it
 * pushes an escape action that behaves like stay. Both Close and Remove pop that action, and a
 * flag makes sure it is popped at most once.
 */
using System;
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Advanced;

using DB.Progress;

namespace DB.GUI.Garage.Painting
{
    public class AttentionNotification : NotificatorBase
    {
        /// <summary>
        /// Set once the escape action has been popped. Close and Remove can both run for the same
        /// notification, and an unguarded second pop would remove another owner's action.
        /// </summary>
        private bool escapeHandleRemoved = false;


        /// <summary>
        /// The base is created with empty title and text; the body text is set below only for
        /// partitions 0 to 2.
        /// </summary>
        public AttentionNotification(int partition ) : base( "", "", true )
        {
            new NotificationButton( Localization.GetString( "painting.notification.go_away" ), GoAway )
                            .Style( "left:0.02sh;bottom:0.0197sh;" ).AppendTo( _container );

            new NotificationButton( Localization.GetString( "painting.notification.stay" ), Stay )
                            .Style( "right:0.02sh;bottom:0.0197sh;" ).AppendTo( _container );

            switch( partition )
            {
                case 0:
                    SetLabelText( Localization.GetString( "painting.notification.unsaved.body" ) );
                    break;
                case 1:
                    SetLabelText( Localization.GetString( "painting.notification.unsaved.wheels" ) );
                    break;
                case 2:
                    SetLabelText( Localization.GetString( "painting.notification.unsaved.wheels" ) );
                    break;
            }

            SetIcon( Atlas.Get( "painting" )["icon.attention"] );

            LanteTra.Environment.current.PushEscapeAction( () =>
            {
                Stay();
                return false;
            } );
        }

        private void Stay()
        {
            Close();
        }

        public override void Close()
        {
            if( !escapeHandleRemoved )
            {
                LanteTra.Environment.current.PopEscapeAction();
                escapeHandleRemoved = true;
            }

            base.Close();
        }


        /// <summary>
        /// Close runs first, so this notification's escape action is already popped when Escape is
        /// raised afterwards. All three temporary paints are rolled back, not just the partition
        /// that was shown.
        /// </summary>
        private void GoAway()
        {
            Close();

            DB.Cars.Car.selected.RolebackPaintBody();
            DB.Cars.Car.selected.RolebackPaintWheel();
            DB.Cars.Car.selected.RolebackPaintWheel2();

            LanteTra.Environment.current.Escape();
        }

        public override void Remove()
        {
            if( !escapeHandleRemoved )
            {
                LanteTra.Environment.current.PopEscapeAction();
                escapeHandleRemoved = true;
            }

            base.Remove();
        }
    }
}
