/*
 * Offers to unlock a paint sample for silver or gold. A static current reference points at the
 * open instance while it exists. The silver button is disabled unless the cost info marks the
 * sample as opened. Each pay path checks the balance; on a shortfall it opens a top-up popup for
 * the missing amount, and otherwise it unlocks the sample, deducts the cost, closes, and hands the
 * paint to the callback. An escape action that closes the notification is pushed in the
 * constructor and popped in Remove.
 */
using System;
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Advanced;

using DB.Cars;
using DB.Progress;
using DB.GUI.Popup;

namespace DB.GUI.Garage.Painting
{
    public class BuyNotification : NotificatorBase
    {
        /// <summary>
        /// Set in the constructor and cleared in Remove, so it is null whenever no buy notification
        /// is alive.
        /// </summary>
        public static BuyNotification current;

        private PartitionCost costInfo;
        private Paint paint;

        private Action<Paint> buyCallback;

        public BuyNotification( Paint paint, PartitionCost cost, Action<Paint> buyCallback ) : base( Localization.GetString( "painting.notification.title" ), Localization.GetString( "painting.notification.buy" ), true )
        {
            var label = new Label( 0.045f.screenHeight(), TextAlign.center, TextVAlign.middle )
                        .SetText( Localization.GetString( "painting.notification.buy.or" ) )
                        .Style( "width:0.082sh;height:0.04sh;center:0px;top:0.295sh;color:#ccc;" )
                        .AppendTo( _container );

            current = this;

            var silverButton = (NotificationBuyButton)( new NotificationBuyButton( cost.silverCost, NotificationButtonType.silver, PaySilver )
                                .Style( "left:0.02sh;bottom:0.0197sh;" ).AppendTo( _container ) );

            // Silver payment is allowed only when the cost info's openned flag is set; gold is
            // always offered.
            if( !cost.openned )
            {
                silverButton.Disable( true );
            }

            var goldButton = (NotificationBuyButton)new NotificationBuyButton( cost.goldCost, NotificationButtonType.gold, PayGold )
                                .Style( "right:0.02sh;bottom:0.0197sh;" ).AppendTo( _container );

            this.paint = paint;
            costInfo = cost;
            this.buyCallback = buyCallback;

            SetIcon( Atlas.Get( "painting" )["icon.spray"] );

            LanteTra.Environment.current.PushEscapeAction( () =>
            {
                Close();
                return false;
            } );
        }

        /// <summary>
        /// If the balance is short, nothing is unlocked or deducted. For example, with a cost of 50
        /// and a balance of 30, NeedMoreGold is asked for 20.
        /// </summary>
        private void PayGold()
        {
            if( PlayerState.gold < costInfo.goldCost )
            {
                new NeedMoreGold( costInfo.goldCost - PlayerState.gold, true );
                return;
            }

            // The sample is unlocked before the gold is deducted and before the callback runs, so
            // the callback sees it as owned.
            Paint.UnlockSample( paint.sample );
            PlayerState.AddGold( -costInfo.goldCost );

            Close();

            if( buyCallback != null )
                buyCallback.Invoke( paint );
        }

        private void PaySilver()
        {
            if( PlayerState.silver < costInfo.silverCost )
            {
                new NeedMoreSilver( costInfo.silverCost - PlayerState.silver );
                return;
            }

            Paint.UnlockSample( paint.sample );
            // Silver spending is tagged with a currency stream for car paint unlocks; gold
            // spending carries no such tag.
            PlayerState.AddSilver( -costInfo.silverCost, CurrencyStream.out_car_paint_open );

            Close();

            if( buyCallback != null )
                buyCallback.Invoke( paint );
        }

        /// <summary>
        /// Pops the escape action pushed in the constructor, then clears the static reference.
        /// </summary>
        public override void Remove()
        {
            LanteTra.Environment.current.PopEscapeAction();

            base.Remove();
            current = null;
        }
    }
}
