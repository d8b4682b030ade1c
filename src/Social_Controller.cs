/*
 * Abstract front for a social platform. A subclass's Init stores one instance in the static active
 * property, which the game calls for sign-in, cloud saves, achievements and currency events. Each
 * of those calls is a virtual no-op here, and cloudSaveAllow is false unless overridden. The local
 * user and avatar are static, set by subclasses during authentication, and shared by whichever
 * controller is active.
 */
using System;

using LanteTra;
using LanteTra.Net.Request;
using LanteTra.Develop;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public abstract class Social_Controller
{
    /// <summary>
    /// аватар локального игрока
    /// </summary>
    private static Texture2D _localPlayerAvatar;

    /// <summary>
    /// локальный игрок
    /// </summary>
    private static ILocalUser _localUser;

    /// <summary>
    /// аватар локального игрока
    /// </summary>
    public static Texture2D localPlayerAvatar
    {
        get
        {
            return _localPlayerAvatar;
        }
    }

    /// <summary>
    /// вытягивание аватарки для локального игрока
    /// </summary>
    /// <param name="url"></param>
    protected static void LoadLocalPlayerAvatar(string url)
    {
        // A fresh 128×128 texture is created on every call, even when url is null, so
        // localPlayerAvatar is non-null after any call.
        _localPlayerAvatar = new Texture2D(128, 128);
        if (url == null)
        {
            return;
        }
        // TextureReplace is handed the URL and the texture already published above; the callback
        // only logs the result.
        new TextureReplace(url, _localPlayerAvatar, (success) =>
        {
            Debug.Log("текстура загружена " + success);
        });
    }

    /// <summary>
    ///локальный игрок, назначается в потомках
    /// </summary>
    public static ILocalUser localUser
    {
        get
        {
            return _localUser;
        }
        protected set
        {
            _localUser = value;
        }
    }

    /// <summary>
    /// активный потомок
    /// </summary>
    private static Social_Controller _active;

    /// <summary>
    /// взаимодействие с потомком
    /// </summary>
    public static Social_Controller active
    {
        get { return Social_Controller._active; }
        protected set
        {
            Social_Controller._active = value;
        }
    }

    /// <summary>
    /// Step of the current cloud operation, where idle means free. Subclasses advance it and refuse
    /// new requests while it is anything else.
    /// </summary>
    protected CloudSaveRoutine _cloudSaveRoutine;
    public CloudSaveRoutine cloudSaveRoutine 
    {
        get 
        {
            return this._cloudSaveRoutine;
        }
    }

    public virtual bool cloudSaveAllow
    {
        get
        {
            return false;
        }
    }

    public Social_Controller() 
    {
        // Starts idle so the first save or load request is accepted.
        this._cloudSaveRoutine = CloudSaveRoutine.idle;
    }

    public virtual void RegisterCurrencyStream(CurrencyStream stream, int amount) 
    {

    }

    public virtual void CloudLoadRequest(Action<CloudSaveRequestResult, CloudSaveMetaData> resultProcessing) { }

    public virtual void CloudSaveRequest(int ingameTime, int revision, byte[] gameData, Action<bool> resultProcessing) { }

    public virtual void Authentication(bool silent, Action<bool> complited) { }

    public virtual void LoadSaved(Action<string> dataLoaded) { }

    #region achivements
    public virtual void Achivement_Unlock(string id, Action<bool> callback) { }

    public virtual void Achivement_SetProgress(string id, int progress, Action<bool> callback) { }

    

    public virtual void Achivement_Reset(string id) { }
    public virtual void Achivement_GetList(Action<IAchievement[]> callback) { }

    #endregion

    public virtual void Logout() 
    {
    }
}
