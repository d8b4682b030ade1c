/*
 * Asks the user to confirm clearing the download cache. Clear saves progress, then after the
 * current update prepares a restart whose callback saves again, cleans Unity's cache and closes
 * the application. Cancel just closes. While open, an escape action is pushed, and current points
 * to the open instance until Remove.
 */
using UnityEngine ;
using Action = System.Action;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.MainMenu.Tiles.Settinings
{
	public class ClearNotification : NotificatorBase
	{
		public static ClearNotification current ;

		bool handlerBinded ;
		
		
		public ClearNotification () : base (
            Localization.GetString("garage.burger.cashing.notification.title"), 
            Localization.GetString("garage.burger.cashing.notification.text"),
            true
            )
		{
			new Label(new Unit(0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle)
                .SetText(Localization.GetString("painting.notification.buy.or"))
                .Style("width:0.082sh;height:0.04sh;center:0px;top:0.295sh;color:#ccc;")
                .AppendTo(_container);

			current = this;

            new NotificationButton(Localization.GetString("garage.burger.cashing.notification.clear"), Clear) 
                .Style("left:0.02sh;bottom:0.0197sh;") 
                .AppendTo(_container);

            new NotificationButton(Localization.GetString("garage.burger.cashing.notification.cansel"), Cansel) 
                .Style("right:0.02sh;bottom:0.0197sh;") 
                .AppendTo(_container);

            // handlerBinded records whether the pushed escape action is still registered. The
            // escape path clears it before Close, so a later Remove does not pop the action a
            // second time.
            handlerBinded = true;
            Environment.current.PushEscapeAction(
                        () =>
                        {
                            handlerBinded = false;
                            Close();
                            return false;
                        }
            );

		}

		void Clear()
		{
            // Progress is saved before the restart work is deferred past the current update.
            Progress.GameProgress.ImmediatelySave();

            LanteTra.Application.ExecuteAfterUpdate(() => 
            {

                LanteTra.Application.PrepareToRestert(() =>
                {
                    Progress.GameProgress.ImmediatelySave();
                    Caching.CleanCache();
                    LanteTra.Application.Close();
                });
                
            });
            
		}

		void Cansel()
		{
			Close() ;
		}

        public override void Remove()
        {
            if (handlerBinded)
            {
                Environment.current.PopEscapeAction();
            }

            base.Remove();
            current = null;
        }

	}
}
