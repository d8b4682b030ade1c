/*
 * Builds signed query URLs for API commands and downloads them through WWW one at a time. Execute
 * assembles the URL and the constructor either starts it or queues it. Update, driven through the
 * base Request, parses the JSON reply, moves Application.serverTime forward, calls the callback,
 * raises returned events and then starts the next queued request.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LanteTra.DataProcess;
using LanteTra.Develop;

namespace LanteTra.Net.Request
{
	/// <summary>
	/// Request to my servers. API models can be used for this
	/// </summary>
	public class Api : Request
	{
		/// <summary>
		/// Request to server
		/// </summary>
		/// <param name="method">method</param>
		/// <param name="callback">Callback function</param>
		/// <param name="param">request parameters</param>
		public static Api Execute (string method, Action<ApiResponse> callback, params QueryParam [] param)
		{
			string url = null;
			// The builder is shared by every call, so it is locked and cleared first; requestId is
			// incremented inside the same lock, so each call gets its own id.
			lock (urlBuilder) {
				urlBuilder.Length = 0;
				urlBuilder.Append (RequestManager.apiServer);
				urlBuilder.Append (RequestManager.apiPath);
				urlBuilder.Append ("?cmd=");
				urlBuilder.Append (method);
				//отправляемм прочии парамметры
				if (param != null) {
					for (int i = 0; i < param.Length; i++) {
						urlBuilder.Append ('&');
						urlBuilder.Append (param [i].name);
						urlBuilder.Append ('=');
						urlBuilder.Append (WWW.EscapeURL (param [i].val));
					}
				}
				int reqId = requestId++;
				ulong clientId = RequestManager.clientId;
				uint secret = RequestManager.secretkey;
				uint code = 0;
				// Rounds the command length up to a multiple of four: "system.Ping" has 11
				// characters, so 12 bytes are mixed and the last one is zero padding.
				int wordInString = (method.Length / 4 + (method.Length % 4 == 0 ? 0 : 1)) * 4;
				for (int i = 0; i < wordInString; i++) {
					byte chairToEncrypt = i < method.Length ? (byte)method [i] : (byte)0;
					for (int j = 0; j < 4; j++) {
						// Each of the four secret bytes, low byte first, is rotated left by reqId
						// % 8 bits and XORed into the character; with reqId 5 every key byte
						// rotates by 5.
						byte chairKey = (byte)((secret >> j * 8) & 0xFF);
						int shiftSize = reqId % 8;
						chairKey = (byte)((chairKey << shiftSize) | (chairKey >> (8 - shiftSize)));
						chairToEncrypt ^= chairKey;
					}
					code ^= chairToEncrypt;
					// Rotating the 32-bit code left by 8 after each byte makes byte position
					// matter to the result.
					code = (code << 8) | (code >> 24);
				}
				urlBuilder.Append ("&client=");
				urlBuilder.Append (clientId);
				urlBuilder.Append ("&reqid=");
				urlBuilder.Append (reqId);
				urlBuilder.Append ("&sig=");
				urlBuilder.Append (code);
				url = urlBuilder.ToString ();
			}
			Api request = new Api (url, callback, method);
			return request;
		}
				#region
		private Api (string requestURL, Action<ApiResponse> callback, string method)
		{
			this.requestURL = requestURL;
			this.callback = callback;
			this.method = method;
			lock (criticalSection) {
				// Only one request downloads at a time; later ones wait here and are started from
				// Update of the request ahead of them.
				if (requestInProgress) {
					requestQueue.Enqueue (this);	
				} else {
					requestInProgress = true;
					Init ();
				}
			}
		}
		//ограничения на одновременные api запросы
		private static Queue<Api> requestQueue = new Queue<Api> (10);
		private static int requestId = 0;
		private static object criticalSection = new object ();
		private static bool requestInProgress = false;

		private Action<ApiResponse> callback;
		private string requestURL, method;

		private void Init ()
		{
			www = new WWW (requestURL);
		}

		public override void Update ()
		{
			base.Update ();
			// A queued request has no www until Init runs, so it does nothing here.
			if (www != null && www.isDone) {
				if (www.error == null) {
					Dictionary<string,object> json = null;
					Dictionary<string,object> serverState = null;
					List<object> events = null;
					string rawData = null;

					try {
						rawData = www.text;
						var raw = Json.Parse (rawData) as Dictionary<string, object>;
						json = raw ["result"] as Dictionary<string, object>;
						if (raw.ContainsKey ("events")) {
							events = raw ["events"] as List<object>;
						}
						//получаем состояние сервера
						if (raw.ContainsKey ("srv")) {
							serverState = raw ["srv"] as Dictionary<string,object>;						
							int serverTime = int.Parse (serverState ["ts"].ToString ());
							//обновляем показания сервертайм, если они устарели
							if (Application.serverTime < serverTime) {
								Debug.Log ("Обновляшки сервер тайм " + Application.serverTime + " " + serverTime);
								Application.serverTime = serverTime;
							}
						}

						if (json == null) {
							throw new Exception ("Request result is " + (json == null ? "equal null" : raw.GetType ().ToString ()));
						}
					} catch (Exception e) {
						Debug.LogError ("Парсинг не удался " + e.Message + "\n " + rawData + "\n");
						// After a parse failure the callback still gets a response, built from a
						// fixed object holding only a res key.
						json = Json.Parse ("{\"res\":255}") as Dictionary<string, object>;
					}
					try {
						ApiResponse response = new ApiResponse (json, www.text, method);
						response.serverState = serverState;
						// Events are raised only after the callback returns; an exception in
						// either skips the remaining events but not the queue step below.
						Close ();
						if (callback != null) {
							callback (response);
						}
						if (events != null) {
							for (int i = 0; i < events.Count; i++) {
								Dictionary<string,object> evenData = events [i] as Dictionary<string, object>;
								EvensManager.RiceEvent (evenData ["type"].ToString (), evenData);
							}
						}
					} catch (Exception e) {
						Debug.LogError ("Ошибка в колбеке " + e.Message + "\n " + www.text);
					}
				} else {
					Console.Log ("Api Request Error:" + www.error + ". On request " + requestURL);
					Close ();
					if (callback != null) {
						// A network error reaches the callback as null.
						callback (null);
					}
				}
				// Passes the busy slot to the next queued request in FIFO order instead of
				// clearing the flag.
				lock (criticalSection) {
					if (requestQueue.Count == 0) {
						requestInProgress = false;
					} else {
						Api newApi = requestQueue.Dequeue ();
						newApi.Init ();
					}
				}
			}
		}

		public static void SendPing ()
		{
			// The reply is ignored, but Update still applies its server time and events.
			Execute ("system.Ping", (res) => {
			});
		}
				#endregion

	}
}
