/*
 * Base class for a social network backend; Init picks Social.CApi_VK as current, and the virtual
 * members are stubs for subclasses. It also caches UserData by id and batches lookups for users
 * not yet cached. Users_ProcessData queues those lookups, and Update, run through UpdateCycle,
 * sends the collected ids in one Users_ReuqestUserData call. When that call's callback runs, the
 * queued callbacks are answered from the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using LanteTra.Develop;
using UnityEngine;

namespace LanteTra
{
	public class SocialAPI
	{
		public static SocialAPI current;

		#region Authorization
		protected Action<Net.AuthorizationResult, Net.Request.ApiResponse> authorizationCallback;
		#endregion

		#region UserResolve

		#region UserData
		public class UserData
		{
			public ulong id;
			public string name;
			public string nick;
			public string sname;

			public string photoRectSmall;
			public string photoRectBig;

			/// <summary>
			/// Time.realtimeSinceStartup of the last User_GetData hit; reserved entries are never
			/// evicted.
			/// </summary>
			public float lastUsing;
			public bool reserved;
		}

		protected Dictionary<ulong, UserData> cashedUser;
		private Queue<UserDataProcessRequest> userDataRequests;
		private Dictionary<ulong, bool> requestPlayers;
		#endregion
		#endregion

		#region Methods
		public SocialAPI()
		{
			cashedUser = new Dictionary<ulong, UserData>(500);

			this.userDataRequests = new Queue<UserDataProcessRequest>(100);
			this.requestPlayers = new Dictionary<ulong, bool>(100);
		}
		/// <summary>
		/// Must run before UpdateCycle does anything, since current starts null.
		/// </summary>
		public static void Init()
		{
			current = new Social.CApi_VK();
		}

		public static void UpdateCycle()
		{
			if (current != null)
				current.Update();
		}

		public virtual void Authorization(Action<Net.AuthorizationResult, Net.Request.ApiResponse> callback)
		{
			authorizationCallback = callback;
		}

		public virtual void PostPhotoOnDriverWall(Texture2D txt, string text)
		{
		}

		public virtual void SaveFileAsDocument(byte[] file, string name, string mime, int uid, Action<Hashtable> callback)
		{
		}

		public virtual string GetCurrency(int count)
		{
			return "Undef";
		}

		/// <summary>
		/// Throws unless a subclass overrides it.
		/// </summary>
		public virtual void Friends_GetApps(Action<List<UserData>> callback)
		{
			throw new Exception("method not Alowed");
		}

		#region User Methods
		/// <summary>
		/// Above 5000 entries, up to 991 unreserved entries unused for over an hour are evicted.
		/// Their ids are gathered first because removing from a Dictionary during foreach throws.
		/// </summary>
		public void User_AddDataToCach(UserData data)
		{
			cashedUser[data.id] = data;
			if (cashedUser.Count > 5000)
			{
				ulong[] removingIds = new ulong[1000];
				int retCount = 0;

				foreach (var keyValue in cashedUser)
				{
					var player = keyValue.Value;
					if (player == null || player.reserved)
						continue;
					if (player.lastUsing < Time.realtimeSinceStartup - 3600) //last used hour ago
					{
						removingIds[retCount] = keyValue.Key;
						retCount++;
					}
					if (retCount > 990)
						break;
				}
				for (int i = 0; i < retCount; i++)
				{
					cashedUser.Remove(removingIds[i]);
				}
			}
		}

		public List<UserData> User_GetCashed()
		{
			List<UserData> list = new List<UserData>();
			foreach (var kv in cashedUser)
				list.Add(kv.Value);

			return list;
		}

		public UserData User_GetData(ulong id)
		{
			if (cashedUser.ContainsKey(id))
			{
				UserData data = cashedUser[id];
				data.lastUsing = Time.realtimeSinceStartup;
				return data;
			}
			else return null;
		}

		public virtual void User_GetClientInfo(System.Action callback, UserData[] testData = null)
		{
		}

		/// <summary>
		/// Empty here, so queued requests are only resolved when a subclass fills the cache and
		/// invokes the callback.
		/// </summary>
		public virtual void Users_ReuqestUserData(string uids, Action<object> callback, object par = null)
		{
		}

		struct UserDataProcessRequest
		{
			public ulong userId;
			public Action<UserData> cb;
			public int tryCount;

			public UserDataProcessRequest(ulong user, Action<UserData> cb, int trys = 0)
			{
				userId = user;
				this.cb = cb;
				this.tryCount = trys;
			}
		}

		/// <summary>
		/// Cached users are answered at once. Others are queued, and the id map merges duplicate
		/// ids into one request.
		/// </summary>
		public void Users_ProcessData(ulong id, Action<UserData> callback)
		{
			UserData data = User_GetData(id);

			if (data != null)
				callback(data);
			else
			{
				userDataRequests.Enqueue(new UserDataProcessRequest(id, callback, 0));
				requestPlayers[id] = true;
			}
		}
		#endregion

		#region Payment methods
		public enum PaymentResult { success = 0, canceled = 1, failed = 2 }
		public virtual void StartPayment(string item, int price, string name, string description, string iconURL, Action<PaymentResult> callback)
		{
			Debug.Log("Неперегруженный платёж");
		}
		#endregion

		public void Update()
		{
			if (requestPlayers.Count > 0)
			{
				StringBuilder str = new StringBuilder(200);
				foreach (var kv in requestPlayers)
				{
					if (str.Length == 0)
						str.Append(kv.Key);
					else
						str.Append(',').Append(kv.Key);
				}
				requestPlayers.Clear();
				// Ids are joined with commas, as in "5,7", and the map is cleared before the call
				// so that new requests wait for the next Update.
				Users_ReuqestUserData(str.ToString(), (par) =>
				{
					// Only the requests present when the callback runs are checked, so re-queued
					// ones wait for the next reply. A miss is retried with tryCount 1, 2 and 3;
					// after that the request is dropped and its callback never runs.
					int c = userDataRequests.Count;
					while (c-- > 0)
					{
						var r = userDataRequests.Dequeue();
						var ud = User_GetData(r.userId);
						if (ud != null)
							r.cb(ud);
						else
						{
							if (r.tryCount < 3)
							{
								userDataRequests.Enqueue((new UserDataProcessRequest(r.userId, r.cb, r.tryCount+1)));
								requestPlayers[r.userId] = true;
							}
						}
					}
				});
			}

		#endregion

		}
	}
}
