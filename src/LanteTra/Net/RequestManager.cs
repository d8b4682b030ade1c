/*
 * A static holder for API server settings, credentials from authorization and the static server
 * list, plus a round-robin updater for active requests. Requests are added through RegisterRequest
 * and dropped through RemoveRequest or CloseRequest. Update calls each one's Update in turn,
 * starting after the one reached last time, and stops once 50 ms of real time have passed, so a
 * long list is spread over several calls. A request whose Update throws is reported and closed,
 * and processedRequest exposes the request being updated during the call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Net.Request;
using LanteTra.Develop;

namespace LanteTra.Net {
	public static class RequestManager {
		private static string _apiServer;
		public static string apiServer {get {return _apiServer;} set {_apiServer = value;}}

		private static string _apiPath = "api";
		public static string apiPath {get {return _apiPath;} set {_apiPath = value;}}

		private static uint _secretKey;
		public static uint secretkey { get { return _secretKey; }  set { _secretKey = value; } }

		private static ulong _clietId;
		public static ulong clientId { get { return _clietId; } set { _clietId = value; } }

		private static string[] _staticServers;
		public static string[] staticServers { get { return _staticServers; } set { _staticServers = value; } }

		private static string _assetBoundlePrefix;
		public static string assetBoundlePrefix { get { return _assetBoundlePrefix; } set { _assetBoundlePrefix = value; } }

		public static string GetBestStaticServer() {
			// The int overload of Random.Range excludes its upper bound, so the index lies between
			// 0 and Length-1. A null or empty list throws.
			return _staticServers[UnityEngine.Random.Range(0, _staticServers.Length)];
		}
        /// <summary>
        /// A "res" of 0 stores the returned account id and key for later requests, 3 means not
        /// allowed, and 2 or any other value means failed. Parsing throws if "res", "accid" or
        /// "key" is missing or not a number.
        /// </summary>
        public static AuthorizationResult ProcessAuthorizationAnswer(ApiResponse result) {
            int r = int.Parse(result["res"].ToString());
            UnityEngine.Debug.Log("Обработка станрдартных значений авторизации " + r);
            switch (r) {
                case 0: {
                        clientId = ulong.Parse(result["accid"].ToString());
                        secretkey = uint.Parse(result["key"].ToString());
                        return AuthorizationResult.ok;
                    }
                case 2:
                    return AuthorizationResult.failed;

                case 3:
                    return AuthorizationResult.notAllowed;

                default:
                    return AuthorizationResult.failed;
            }
        }

		private static List<Request.Request> activeRequests = new List<Request.Request>(20);
		static RequestManager() { }

		//Метод заполняется каждым реквестом во время обновления мнеджера, для того чтобы к нему можно было бы получить доступ при крашах
		private static Request.Request _processedRequest;
		public static Request.Request processedRequest { get { return _processedRequest; } }
		//////////////////////////////////////////////////////////Механизм обновления/////////////////////////////////////////////////////////////////////
		internal static void RegisterRequest(Request.Request request) { activeRequests.Add(request); }
		internal static void RemoveRequest(Request.Request request) { activeRequests.Remove(request); }
		private static int lastRequestProcess = 0;
		/// <summary>
		/// The walk starts one past the last index reached. For example, with 3 requests and a
		/// saved index of 0, it visits 1, 2, 0. Each request is visited at most once per call.
		/// </summary>
		public static void Update() {
			int iterator = lastRequestProcess;
			int count = 0;
			float timeStamp = Time.realtimeSinceStartup;

			while (count < activeRequests.Count) {
				count++;
				iterator++;
				// Wrapping here also covers a list that shrank since the last call, so a stale
				// saved index falls back to 0.
				if (iterator >= activeRequests.Count) { iterator = 0; }

				try {
					_processedRequest = activeRequests[iterator];
					_processedRequest.Update();
				} catch (Exception e) {
                    DevTools.Report("Request update exception" + e.Message, "Request URL: " + activeRequests[iterator].url + "\n Stack: " + e.StackTrace, ReportLevel.warning);
					activeRequests[iterator].Close();
				}
				_processedRequest = null;
				// The time check comes after each request, so one slow request can overrun the
				// budget, but the following ones wait for the next call.
				if ((Time.realtimeSinceStartup - timeStamp) > 0.05f) { break; }
			}
			// The saved index lets the next call resume after the last request reached, so
			// requests late in the list are not starved when the budget cuts a call short.
			lastRequestProcess = iterator;
		}

		public static void CloseRequest(Request.Request request) {
			activeRequests.Remove(request);
		}
	}
}
