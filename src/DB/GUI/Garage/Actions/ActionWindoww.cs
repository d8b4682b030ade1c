/*
 * A notification window for one shop action. When the action is temporal, it rewrites its title
 * with the remaining hours, minutes and seconds each time that whole-second count changes,
 * counting down to the expire time taken at construction.
 */
namespace DB.GUI.Garage.Actions
{
	using DB.PremiumShop;
	using DB.PremiumShop.Actions;
	using LanteTra;
	using LanteTra.UI;

	public class ActionWindoww : NotificatorBase
	{
		private ShopAction action;
		int expireTime;
		bool temporalAction;
		int lastCD = -1;
		public ActionWindoww(ShopAction action) : base("")
		{
			windowBack.width = new ScreenHeight(0.9421f);
			windowBack.height = new ScreenHeight(0.5763f);

			this.action = action;
			expireTime = this.action.expireTime;
			temporalAction = action.temporal;
		}

		public override void Update()
		{
			base.Update();

			if(temporalAction)
			{
				// Remaining seconds. For example, 3725 gives h=1, m=125, min=2, sec=5. lastCD
				// means the title is re-localized only once per distinct positive value.
				int timer = expireTime - Application.localTime;
				if (timer != lastCD)
				{
					if (timer > 0)
					{
						lastCD = timer;
						var h = timer/3600;
						var m = timer%3600;
						var min = m/60;
						var sec = m%60;
						SetTitleText( Localization.GetFormatetString("actions.window.titleTimer",h,min,sec));
					}
				}
			}
		}

		public override void Remove()
		{
			base.Remove();
		}
	}
}
