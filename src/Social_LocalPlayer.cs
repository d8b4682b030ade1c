/*
 * Offline platform controller for play without a social service. Signing in creates a
 * CurrentLocalPlayer identified by the device's unique identifier, gives it a blank avatar, and
 * reports success after a 0.5 s timer. Cloud saving stays disallowed, and achievement, save and
 * currency calls fall through to the base no-ops.
 */
using System;

using LanteTra;
using LanteTra.Common;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LocalUserProfile : IUserProfile
{
    public int innerID;

    public virtual string id
    {
        get
        {
            // innerID 0 gives Local and 2 gives Local_2; userName below follows the same pattern
            // with LocalPlayer.
            return innerID == 0 ? "Local" : "Local_" + innerID;
        }
    }



    public Texture2D image
    {
        get
        {
            return Texture2D.whiteTexture;
        }
    }

    public bool isFriend
    {
        get
        {
            return false;
        }
    }

    public UserState state
    {
        get
        {
            return UserState.Online;
        }
    }

    public string userName
    {
        get 
        {
            return (innerID == 0) ? "LocalPlayer" : "LocalPlayer #" + innerID;
        }
    }
}

public class CurrentLocalPlayer : LocalUserProfile, ILocalUser
{
    private string _id;

    public CurrentLocalPlayer()
    {
        // Read once at construction. The id override returns it in place of the innerID pattern,
        // while userName still uses innerID and so reads LocalPlayer.
        _id = UnityEngine.SystemInfo.deviceUniqueIdentifier;
    }

    public override string id
    {
        get
        {
            return this._id;
        }
    }

    public bool authenticated
    {
        get
        {
            return true;
        }
    }

    private IUserProfile[] _friends;

    public IUserProfile[] friends
    {
        get
        {
            return this._friends;
        }
    }

    public bool underage
    {
        get
        {
            return false;
        }
    }

    public void Authenticate(Action<bool> callback)
    {
        callback(true);
    }

    public void Authenticate(Action<bool, string> callback)
    {
        callback(true, "success");
    }

    public void LoadFriends(Action<bool> callback)
    {
        // Friends are one default LocalUserProfile with id Local; the array is null before this
        // runs.
        this._friends = new IUserProfile[] { new LocalUserProfile() };
        callback(true);
    }
}

public class Social_LocalPlayer : Social_Controller
{
    private static Social_LocalPlayer current;

    public static void Init()
    {
        // Created once; repeated Init calls make the same controller active again.
        if (Social_LocalPlayer.current == null)
        {
            Social_LocalPlayer.current = new Social_LocalPlayer();
        }

        Social_Controller.active = Social_LocalPlayer.current;
    }

    public override void Authentication(bool silent, Action<bool> complited)
    {
        Social_Controller.LoadLocalPlayerAvatar(null);
        // A new player object on every sign-in, each taking its id from the same device
        // identifier.
        Social_Controller.localUser = new CurrentLocalPlayer();
        new Timer(0.5f, () => complited(true), "LocalPlayer.Authentication", false, null);
    }

    public override void LoadSaved(Action<string> dataLoaded)
    {
    }
}
