/*
 * Signs the player in through Google Play services or a device-local profile and reports the
 * outcome as an AuthResult. BeginSilentAuthentification picks the path from the "authMethod"
 * PlayerPrefs key, which the success paths and Logout write back. Google Play results arrive later
 * in GooglePlayServiceAuthResult, which answers through the static currentRequestCB, so that field
 * must be set before a Google Play attempt starts. The local path instead calls the callback it
 * was given.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace DB
{
    /// <summary>
    /// The one-argument constructor leaves the path, key and player id as empty strings; every
    /// AuthType.none result in this class is built with it.
    /// </summary>
    public struct AuthResult
    {
        public readonly AuthType method;
        public string profilePath;
        public string key;
        public string playerID;

        public AuthResult(AuthType result)
        {
            this.method = result;
            this.profilePath = string.Empty;
            this.key = string.Empty;
            this.playerID = string.Empty;
        }

        public AuthResult(AuthType result, string profilePath, string key, string playerID)
        {
            this.method = result;
            this.profilePath = profilePath;
            this.key = key;
            this.playerID = playerID;
        }
    }

    public static class AuthenticationManager
    {
        public delegate void AuthCallback(AuthResult result);

        const string profilePath_google = "google/{0}";
        /// <summary>
        /// A later request overwrites this field, so only the latest caller hears a Google Play
        /// result.
        /// </summary>
        static AuthCallback currentRequestCB;

        public static void BeginSilentAuthentification(AuthCallback resultCB)
        {
            if(resultCB == null)
                throw new Exception("resultCB must be not null");

            currentRequestCB = resultCB;

            // True only before any method has been stored. The switch then defaults to
            // "playService", and the flag passed below is false.
            bool checkAuthMethod = !PlayerPrefs.HasKey("authMethod");
            switch (PlayerPrefs.GetString("authMethod", "playService"))
            {
                case "playService":
                    {
                        InitGooglePlayService();
                        Social_Controller.active.Authentication(!checkAuthMethod, GooglePlayServiceAuthResult);
                    }
                    break;
                case "local":
                    {
                        Local_Auth(resultCB);
                    }
                    break;
                // Reached after Logout's "undef" or any other unknown value: reports AuthType.none
                // without attempting sign-in.
                default:
                    {
                        resultCB(new AuthResult(AuthType.none));
                        break;
                    }
            }
        }

        public static void Logout()
        {
            Social_Controller.active.Logout();
            PlayerPrefs.SetString("authMethod", "undef");
            PlayerPrefs.Save();
        }

        //local auth
        static void InitLocal()
        {
            Social_LocalPlayer.Init();
        }

        public static void Local_Auth(AuthCallback resultCB)
        {
            InitLocal();
            // The completion flag is ignored, so this path always reports AuthType.local.
            Social_Controller.active.Authentication(false, (b) =>
                {
                    PlayerPrefs.SetString("authMethod", "local");
                    PlayerPrefs.Save();

                    string uniqueDeviceID = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                    resultCB(new AuthResult(AuthType.local,"local/",uniqueDeviceID,"local_player") );

                    Metrics.LogEvent
                    (
                        "authentification",
                        new MetricEventParam("local", new MetricEventParam("success", uniqueDeviceID))
                    );
                }
            );
        }

        public static void GooglePlay_Auth(AuthCallback resultCB)
        {
            // Must be set before authentication starts because GooglePlayServiceAuthResult reads
            // it. Unlike BeginSilentAuthentification, this method does not reject a null callback.
            currentRequestCB = resultCB;
            InitGooglePlayService();
            Social_Controller.active.Authentication(false, GooglePlayServiceAuthResult);
        }
        static void InitGooglePlayService()
        {
            Social_GooglePlayServices.Init();
        }
        static void GooglePlayServiceAuthResult(bool success)
        {
            if (success)
            {
                // The social id serves as key, player id and profile suffix. For example, id "abc"
                // gives the profile path "google/abc".
                string dataKey = Social_Controller.localUser.id;
                currentRequestCB.Invoke(new AuthResult(AuthType.playService,  string.Format(profilePath_google, dataKey), dataKey, dataKey));

                PlayerPrefs.SetString ("authMethod", "playService");

                // Substring(1) logs the id without its first character, and throws on an empty id.
                Metrics.LogEvent
                (
                    "authentification",
                    new MetricEventParam("google",
                        new MetricEventParam("success",
                            new MetricEventParam("id",
                                Social_Controller.localUser.id.Substring(1) 
                            ))) 
                );
            }
            else
            {
                // Failure leaves "authMethod" unchanged, so the next silent attempt retries the
                // same method.
                currentRequestCB.Invoke(new AuthResult(AuthType.none));
            }
        }
    }
}
