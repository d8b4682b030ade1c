/*
 * Base class for shop offers, with a static registry that persists them. Load rebuilds the list
 * from saved JSON through Create and ParseJSON, and Save writes each entry through ToJSON.
 * AddAction registers a new action, runs Initialization and raises the started event;
 * RestoreAction skips Initialization. UpdateManager, called repeatedly, expires and removes
 * timed-out or completed actions and raises the removal event. Each instance holds a payment
 * state, an expiry in local time and at most one open window.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DB.GUI.Garage.Actions;
using DB.GUI.Garage;
using DB.Progress;
using LanteTra.Common;
using LanteTra.Develop;

namespace DB.PremiumShop.Actions
{
    public abstract class ShopAction
    {
        public readonly bool silent;
        public readonly bool temporal;
        public readonly ShopActionID id;

        protected ActionState _paymentState;

        private int _expireTime;

        public ActionState paymentState
        {
            get { return _paymentState; }
        }

        public int expireTime
        {
            get { return _expireTime; }
        }

        protected string _iconTexture;

        /// <summary>
        /// Logs a warning when a subclass never set the texture, then still returns null.
        /// </summary>
        public string iconTexture
        {
            get
            {
                if (_iconTexture == null)
                {
                    LanteTra.Develop.DevTools.Report("Shop Action not inited iconTexture " + this.ToString(), String.Empty,
                        ReportLevel.warning);
                }
                    
                return _iconTexture;
            }
        }

        private ActionWindoww actionWindow;
        public ShopAction(ShopActionID id, bool silent, bool temporal)
        {
            this.id = id;
            this.temporal = temporal;
            this.silent = silent;
        }

        public virtual ActionWindoww OpenWindow()
        {
            // Removes any open window first, so each action shows at most one.
            if (actionWindow != null && !actionWindow.removed)
                actionWindow.Remove();

            ActionWindoww wnd = new ActionWindoww(this);
            actionWindow = wnd;

            return wnd;
        }

        public void CloseWindow()
        {
            if (actionWindow != null && !actionWindow.removed)
            {
                actionWindow.Remove();
                actionWindow = null;
            }
        }

        public virtual void Remove()
        {
            if (actionWindow != null && !actionWindow.removed)
            {
                actionWindow.Remove();
                actionWindow = null;
            }
        }

        public virtual void Expire()
        {
            _paymentState = ActionState.expired;
        }

        /// <summary>
        /// Expiry is absolute local time: at localTime 1000, a time of 3600 stores 4600.
        /// </summary>
        protected void SetExpireTime(int time)
        {
            _expireTime = LanteTra.Application.localTime + time;
        }

        /// <summary>
        /// Stays null until Load runs, so AddAction, RestoreAction and GetExisted before Load throw
        /// NullReferenceException.
        /// </summary>
        static List<ShopAction> _actionList;

        public static List<ShopAction> actionList
        {
            get { return _actionList; }
        }
	
        /// <summary>
        /// Returns the first entry of type T in list order, or null.
        /// </summary>
        public static T GetExisted<T>() where T : ShopAction
        {
            foreach (ShopAction item in _actionList)
            {
                T converted = item as T;
                if (converted != null)
                    return converted;
            }
            return null;
        }

		/// <summary>
		/// Unlisted ids return null, which Load skips.
		/// </summary>
		public static ShopAction Create(ShopActionID id)
		{
			ShopAction newAction = null;
			switch (id)
			{
			    case ShopActionID.cars_gt86:
			        newAction = new Car.Toyota86();
			        break;
			    case ShopActionID.cars_NSX:
			        newAction = new Car.HondaNSX();
			        break;
			    case ShopActionID.misk_nigration_12:
			        newAction = new Misk.Migration_12();
			        break;
			    case ShopActionID.pack_boosters:
			        newAction = new Pack.BoosterPack();
			        break;
			}

		    return newAction;
		}



        public static void AddAction(ShopAction newAction)
		{
            _actionList.Add(newAction);
		    newAction.Initialization();
            DB.Events.Manager.Shop_ActionStarted(newAction);
		}
        public static void RestoreAction(ShopAction newAction)
        {
            _actionList.Add(newAction);
            DB.Events.Manager.Shop_ActionStarted(newAction);
        }

        #region LocalSave

        protected virtual void ParseJSON(Dictionary<String, object> root)
        {
            // The id is read by Load before this runs, so only expiry and state are restored here.
            _expireTime = root.GetInt("exp");
            _paymentState = (ActionState) root.GetInt("state");
        }

        /// <summary>
        /// Writes the fields without braces; Save wraps each entry, producing
        /// {"list":[{"id":…,"exp":…,"state":…},…]}.
        /// </summary>
        protected virtual void ToJSON(System.Text.StringBuilder stream)
        {
            stream.Append("\"id\":").Append((int) id);
            stream.Append(",\"exp\":").Append(_expireTime);
            stream.Append(",\"state\":").Append((int) _paymentState);
        }

        #endregion

	    public static void Load(Dictionary<String, object> data)
	    {
	        // Replaces any previous list; loaded actions skip Initialization and the started
	        // event.
	        _actionList = new List<ShopAction>(10);
	        List<object> array = data.GetArray("list");
	        for (int i = 0; i < array.Count; i++)
	        {
	            Dictionary<System.String, System.Object> obj = array.GetJSON(i);
                ShopActionID action = (ShopActionID)obj.GetInt("id");
	            if (action == ShopActionID.none) continue;
	            ShopAction sa = Create(action);
	            if (sa == null) continue;
	            sa.ParseJSON(obj);
	            _actionList.Add(sa);
	        }
	    }

	    public static void Save(System.Text.StringBuilder stream)
	    {
            stream.Append('{');

            stream.Append("\"list\":[");
	        for (int i = 0; i < _actionList.Count; i++)
	        {
	            ShopAction sa = _actionList[i];
                if (i != 0) stream.Append(',');
	            stream.Append('{');
	                sa.ToJSON(stream);
	            stream.Append('}');
	        }
            stream.Append(']');
            stream.Append('}');
        }

        protected virtual void Initialization()
	    {
	        
	    }

	    public static void UpdateManager()
	    {
            if (actionList == null) return;

	        for (int i = 0; i < actionList.Count; i++)
	        {
	            ShopAction action = actionList[i];

                if (action == null) continue;

                // Only temporal actions that are still active expire by time; completed ones are
                // removed whether temporal or not and also force a progress save.
                if (action.temporal && action._paymentState == ActionState.active
                    && LanteTra.Application.localTime > action._expireTime)
                {
	                action.Expire();
	                actionList.RemoveAt(i);
	                // Stepping the index back after RemoveAt keeps the next entry from being
	                // skipped.
	                i--;
                    DB.Events.Manager.Shop_ActionRemoved(action);
	            }
	            else if(action._paymentState == ActionState.complited)
	            {
	                action.Expire();
	                actionList.RemoveAt(i);
	                i--;
                    DB.Events.Manager.Shop_ActionRemoved(action);
                    GameProgress.ForseSave();
                }
	        }
	    }
	}
}
