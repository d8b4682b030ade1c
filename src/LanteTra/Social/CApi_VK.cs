/*
 * Bridges the game to the VK social network through JavaScript running in the host web page. The
 * constructor injects and initialises a script, then subscribes to named events that the page
 * raises back. Outgoing requests go through Application.ExternalCall or ExternalEval, and their
 * answers arrive in the registered handlers. Friend lists are requested once and passed to every
 * waiting caller, user-profile requests are matched to their answers by an integer slot id kept in
 * requestDescriptions, and payments keep one pending callback that the success, fail or cancel
 * event consumes. Authorization goes to the game server instead, using launch arguments.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace LanteTra.Social
{
	public class CApi_VK : SocialAPI
	{
		#region PrivateProperty

		/// <summary>
		/// Only one payment is tracked. StartPayment overwrites this field, and each payment event
		/// invokes it and then sets it to null, so a repeated event does nothing.
		/// </summary>
		Action<SocialAPI.PaymentResult> paymentCallback;
		/// <summary>
		/// Pending user-data requests, keyed by the slot id that the response echoes back. An entry
		/// is removed only when a response with its slot arrives.
		/// </summary>
		Dictionary<int, RequestDesctiption> requestDescriptions;
		/// <summary>
		/// Last slot id handed out. It is pre-incremented, so the first request uses 1.
		/// </summary>
		int currentRequestId;
		
		
		/// <summary>
		/// Bookkeeping for one pending user-data request: the callback, and the object passed back
		/// to it when the answer arrives.
		/// </summary>
		private struct RequestDesctiption
		{
			public float startTime;
			public Action <object> callback;
			public object calbackParams;
			
			public RequestDesctiption (float startTime, Action<object> callback, object param) {
				this.startTime = startTime;
				this.callback = callback;
				calbackParams = param;
				
				
			}
		}
		
		#endregion
		
		#region Constructor
		public CApi_VK ()
		{
			Console.Log ("API::Vkontakte Start");
			// The script text is evaluated in the page first so that the VK_Init call below can
			// reach it.
			string code = (UnityEngine.Resources.Load ("sdk/js/social.vk") as TextAsset).text;
			Console.Log ("API::Vkontakte JS loaded");
			Application.ExternalEval (code);
			Application.ExternalEval ("DorvaTia.VK_Init();");
			Console.Log ("API::Vkontakte JS inited");
			// Handler names must match the event names the page script raises. The same strings
			// are passed as the reply event in the ExternalCall requests below.
			EvensManager.RegisterHandler ("DorvaTia.VK.UserInfoCom", Users_InfoCome);
			EvensManager.RegisterHandler ("DorvaTia.VK.FriendsListCom", FriendsListComming);


			EvensManager.RegisterHandler ("DorvaTia.VK.PaymentSuccess", (par) => {
				Console.Log("Sessecc");
				if(paymentCallback != null){
					paymentCallback(SocialAPI.PaymentResult.success);
				}
				paymentCallback = null;
			});


			EvensManager.RegisterHandler ("DorvaTia.VK.PaymentFail", (par) => {
				Console.Log("Fail");
				if(paymentCallback != null){
					paymentCallback(SocialAPI.PaymentResult.failed);
				}
				paymentCallback = null;
			});
			EvensManager.RegisterHandler ("DorvaTia.VK.PaymentCancel", (par) => {
				Console.Log("Cansel");
				if(paymentCallback != null){
					paymentCallback(SocialAPI.PaymentResult.canceled);
				}
				paymentCallback = null;
			});
			// 50 is only an initial capacity; the dictionary grows beyond it.
			requestDescriptions = new Dictionary<int, RequestDesctiption> (50); //cash
			Console.Log ("API::Vkontakte Done");
			
		}
		
		#endregion
		
		#region Public_Method
		
		public override void Authorization (Action<Net.AuthorizationResult, Net.Request.ApiResponse> callback)
		{
			base.Authorization (callback);
			Debug.Log("Пытаемся авторизироваться через контакт");
			// The launch arguments viewer_id, api_id and auth_key are forwarded to the server
			// method system.AuthVK. The callback gets both the result of
			// ProcessAuthorizationAnswer and the raw response.
			Net.Request.Api.Execute ("system.AuthVK", (res) => {
				Debug.Log("Авторизация контакта колбек");
				callback (Net.RequestManager.ProcessAuthorizationAnswer (res), res);
			},
			
			
			new Net.Request.QueryParam ("viewer_id", Application.execitionArgumants ["viewer_id"]),
			new Net.Request.QueryParam ("api_id", Application.execitionArgumants ["api_id"]),
			new Net.Request.QueryParam ("auth_key", Application.execitionArgumants ["auth_key"])
			
			);
		}

		/// <summary>
		/// Callers waiting for the app-friends list. A non-null value means a request is already in
		/// flight.
		/// </summary>
		event Action<List<SocialAPI.UserData>> friendsRequests;
		public override void Friends_GetApps (Action<List<SocialAPI.UserData>> callback)
		{
			// Only a caller arriving while nothing is pending sends the request. Later callers
			// just join the event and receive the same list.
			if(friendsRequests == null){
				Debug.Log("Отправляем запрос на друзьяшек");
				
				// The page runs this VK execute script and delivers its result to the
				// FriendsListCom event, which FriendsListComming handles.
				UnityEngine.Application.ExternalCall("DorvaTia.GetExecuteResult","return {\"list\":API.getProfiles({\"uids\":API.friends.getAppUsers(),\"fields\":\"uid,first_name,last_name,photo_medium_rec,photo\",\"https\":\"1\"})};","DorvaTia.VK.FriendsListCom");
			}
			friendsRequests += callback;
		}
		
		/// <summary>
		/// Builds UserData for every profile in the list. It then invokes all queued
		/// Friends_GetApps callbacks with that same list and clears the event, so the next call
		/// sends a fresh request.
		/// </summary>
		public void FriendsListComming(Dictionary<string,object> par){
			Debug.Log("Пришел ответ на запрос друзьбяшек");
			List<object> list = par["list"] as List<object>;
			List<SocialAPI.UserData> datas = new List<SocialAPI.UserData>(50);
			for(int i = 0;i<list.Count;i++){
				SocialAPI.UserData u = ParseUserData(list[i] as Dictionary<string,object>);
				User_AddDataToCach(u);
				datas.Add(u);
				
			}
			
			if(friendsRequests != null){
				friendsRequests(datas);
				friendsRequests = null;
			}
			
		}
		
		/// <summary>
		/// The slot id is embedded in the script so the page's answer carries it back and
		/// Users_InfoCome can find this entry. uids is escaped because it is spliced inside a
		/// JavaScript string literal.
		/// </summary>
		public override void Users_ReuqestUserData (string uids, Action<object> callback, object par = null)
		{
			currentRequestId++;
			requestDescriptions [currentRequestId] = new RequestDesctiption (Time.realtimeSinceStartup, callback, par);
			UnityEngine.Application.ExternalCall ("DorvaTia.GetExecuteResult", "return {\"slot\":\"" + currentRequestId + "\",\"list\" : API.getProfiles({\"uids\":\"" + EscapeJs (uids) + "\",\"fields\":\"first_name,last_name,photo_medium_rec,photo\",\"https\":\"1\"})};", "DorvaTia.VK.UserInfoCom");
		}

		/// <summary>
		/// Answers without a slot or list are dropped with a warning, and any matching entry stays
		/// in requestDescriptions. Each profile is parsed, which passes it to User_AddDataToCach,
		/// before the callback runs. The callback receives the stored parameter object, not the
		/// profiles. An exception from the callback is logged, and the entry is still removed.
		/// </summary>
		void Users_InfoCome (System.Collections.Generic.Dictionary<string, object> par)
		{
			
			int id = 0;
			if (par.ContainsKey ("slot")) {
				// The slot arrives as a string, so it is parsed from ToString; a non-numeric value
				// makes int.Parse throw.
				id = int.Parse (par ["slot"].ToString ());
			} else {
				Console.Warrning ("Ответ не содержит slot. #CSocialApi.CApi_VK.Users_InfoCome");
				return;
			}
			List<object> list = par ["list"] as List<object>;
			if (list == null) {
				Console.Warrning ("Ответ не содержит list. #CSocialApi.CApi_VK.Users_InfoCome");
				return;
			}
			foreach (var itm in list) {
				Dictionary<string, object> userDesc = itm as Dictionary<string, object>;
				if (userDesc != null) {
					ParseUserData (userDesc);
				}
			}
			if (requestDescriptions.ContainsKey (id)) {
				RequestDesctiption desc = requestDescriptions [id];
				try {
					if (desc.callback != null) {
						desc.callback (desc.calbackParams);
					}
				} catch (Exception e) {
					Console.Warrning ("UserData process Error: " + e.Message);
				}
				requestDescriptions.Remove (id);
			}
		}
		
		/// <summary>
		/// Missing keys leave the default field values. pos records how far parsing got, so a
		/// failure such as a non-numeric uid is logged with its step, and the partly filled data is
		/// still returned.
		/// </summary>
		SocialAPI.UserData ParseUserData (System.Collections.Generic.Dictionary<string, object> par)
		{
			SocialAPI.UserData data = new SocialAPI.UserData ();
			
			int pos = 0;
			
			try {
				if (par.ContainsKey ("uid")) {
					data.id = ulong.Parse (par ["uid"].ToString ());
				}
				pos = 1;
				if (par.ContainsKey ("first_name")) {
					data.name = par ["first_name"].ToString ();
				}
				pos = 2;
				if (par.ContainsKey ("last_name")) {
					data.sname = par ["last_name"].ToString ();
				}
				pos = 3;
				if (par.ContainsKey ("photo_medium_rec")) {
					data.photoRectBig = par ["photo_medium_rec"].ToString ();
				}
				pos = 4;
				if (par.ContainsKey ("photo")) {
					data.photoRectSmall = par ["photo"].ToString ();
				}
				pos = 5;
				User_AddDataToCach (data);
			} catch (Exception e) {
				UnityEngine.Debug.Log ("UserDataParsing Step:" + pos + " " + e.Message);
			}
			return data;
		}
		
		/// <summary>
		/// Picks the Russian plural form of the vote currency from the last two digits. For 21,
		/// count100 is 21 and count10 is 2; the last digit 1 gives "голос". For 112, count100 is 12
		/// and count10 is 1, so the teen branch returns "Голосов". 23 gives "голоса". Negative
		/// counts yield non-positive remainders and always fall to the default.
		/// </summary>
		public override string GetCurrency(int count){
			
			int count100 = count % 100;
			int count10 = count100 / 10 % 10;
			
			if(count10 == 1)return "Голосов";
			
			switch (count100 % 10) {
			case 1: return "голос";
			case 2:
			case 3:
			case 4:
				return "голоса";
			default:
				return "голосов";
				
			}
			
		}
		
		public override void StartPayment(string item, int price, string name, string description, string iconURL,Action<PaymentResult> callback){
			
			// Set before the page call, so a payment event that arrives afterwards finds the
			// callback.
			paymentCallback = callback;
			Console.Log("Paymens start");
			Application.ExternalEval("DorvaTia.VK_PaymentRerquest(\""+EscapeJs(item)+"\");");
		}
		
		#endregion

		/// <summary>
		/// Backslashes are doubled first; doing it after escaping quotes would double the
		/// backslashes just added. Null is returned unchanged.
		/// </summary>
		static string EscapeJs (string s)
		{
			if (s == null) return s;
			return s.Replace ("\\", "\\\\").Replace ("\"", "\\\"").Replace ("\n", "\\n").Replace ("\r", "\\r");
		}
	}
}
