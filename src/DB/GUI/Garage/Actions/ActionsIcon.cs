/*
 * One tappable icon for a shop action: a picture loaded from the action icons bundle and a label
 * below it. The label shows an HH:MM:SS countdown for unpaid temporal actions and a bought text
 * for paid ones. It is hidden for any payment state other than unpaid or bought. Tapping asks the
 * action to open its window.
 */
namespace DB.GUI.Garage.Actions
{
	using System;
	using DB.PremiumShop;
	using DB.PremiumShop.Actions;
	using LanteTra;
	using LanteTra.UI;
	using UnityEngine;

	public class ActionsIcon : TexturedRect
	{
		readonly public ShopAction action;
		enum ActionState
		{
			none,
			waitTimer,
			ready,
		}

		/// <summary>
		/// Defaults to none, so only unpaid temporal actions drive the countdown in Update.
		/// </summary>
		ActionState actionState;
		TexturedRect picture;
		Label stateLabel;
		int expireTime;
		int lastCD = -1;

		public ActionsIcon(ShopAction action)
		{
			Style("color:#fff0;height:0.195sh;width:100%;").AppendToRoot();

			this.action = action;

			picture = new TexturedRect().Style("center:0px;width:0.155sh;height:0.155sh;").Hide().AppendTo(this) as TexturedRect;
			stateLabel = (new Label(new ScreenHeight(0.047f), TextAlign.center, TextVAlign.top, null) as Label).SetColorFilling(Color.white,new Color(0.55f,0.75f,0.98f),FontColorFilling.verticalGradient).SDF_Effect_DropShadow(Color.black,0.06f,1f,Vector2.zero).SetText(String.Empty).Style("width:100%;top:0.141sh;").AppendTo(this) as Label;


			// Unpaid actions that are not temporal keep the state none and an empty label that is
			// still visible.
			if (action.paymentState == DB.PremiumShop.Actions.ActionState.notPayed)
			{
				if (action.temporal)
				{
					actionState = ActionState.waitTimer;
					expireTime = action.expireTime;
				}
			}
			else if (action.paymentState == DB.PremiumShop.Actions.ActionState.bought)
			{
				actionState = ActionState.ready;
				ChangeToBought();
			}
			else
			{
				stateLabel.Hide();
			}

			// The picture stays hidden until this callback runs. It is shown even when the texture
			// is missing, after a warning and a metrics event that names the action id.
			BundleManager.GetBundle("bmp_actions_icons",(bundle)=>{
				var tex = bundle.GetObjectOrNull<Texture>(action.iconTexture);
				if (tex != null)
				{
					picture.SetTexture(tex).Show();
				}
				else
				{
					picture.Show();
					LanteTra.Develop.DevTools.Report("Action icon texture not found.",String.Empty,LanteTra.Develop.ReportLevel.warning);
					Metrics.LogEvent("issue",new MetricEventParam("gui",new MetricEventParam("texture","action.icon."+action.id)));
				}
			});

			onTap += TapOnIcon;
		}

		void ChangeToBought()
		{
			stateLabel.SetText(Localization.GetString("actions.icon.state.bought"));
		}

		void TapOnIcon(Element pSender, LanteTra.UI.Event pEvent)
		{
			Debug.Log("Icon tap!");
			this.action.OpenWindow();
		}

        public override void Update()
        {
            base.Update();
			switch(actionState)
			{
				case ActionState.waitTimer:
				int timer = expireTime - LanteTra.Application.localTime;
				if (timer != lastCD)
				{
					if (timer > 0)
					{
						lastCD = timer;
						var h = timer/3600;
						var m = timer%3600;
						var min = m/60;
						var sec = m%60;
						// D2 pads each part, so 3725 seconds reads 01:02:05. Hours are not capped:
						// 100000 seconds gives 27:46:40.
						stateLabel.SetText(String.Format("{0:D2}:{1:D2}:{2:D2}",h,min,sec));
					}
				}
				break;
			}
        }
    }
}
