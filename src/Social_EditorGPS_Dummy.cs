/*
 * Offline platform controller built from fixed data for use in the editor. Its profile always
 * reports itself signed in. The controller allows cloud saving, answers a load at once with a
 * canned save, and signs in after a 1.5 s timer. Achievement, save and currency calls fall through
 * to the base no-ops.
 */
using System;
using LanteTra;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class DummyUserProfile : IUserProfile
{
    public int innerID;

    public string id
    {
        get
        {
            // innerID 0 gives EditorDummy, and 3 gives Dummy_3.
            return innerID == 0 ? "EditorDummy" : "Dummy_" + innerID;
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
            return "Random Name";
        }
    }
}

public class DummyLoaclPlayer : DummyUserProfile, ILocalUser
{
    public bool authenticated
    {
        get
        {
            return true;
        }
    }

    private IUserProfile[] _friends;

    /// <summary>
    /// Null until LoadFriends runs, which fills it with one default profile.
    /// </summary>
    public IUserProfile[] friends
    {
        get
        {
            return _friends;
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
        _friends = new IUserProfile[] { new DummyUserProfile() };
        callback(true);
    }
}

public class Social_EditorGPS_Dummy : Social_Controller
{
    private static Social_EditorGPS_Dummy current;

    public static void Init() 
    {
        // Unlike the other controllers, each call replaces the instance.
        current = new Social_EditorGPS_Dummy();
        Social_Controller.active = current;
    }

    public override bool cloudSaveAllow
    {
        get
        {
            return true;
        }
    }

    public override void Authentication(bool silent, Action<bool> complited)
    {
        
        Social_Controller.LoadLocalPlayerAvatar(null);
        // The user is set at once; only the completion callback is delayed.
        Social_Controller.localUser = new DummyLoaclPlayer();
        new Timer(1.5f, () => complited(true), "Social_EditorDummy.Authentication", false, null);//имитация скачивания игроков
    }

    public override void LoadSaved(Action<string> dataLoaded)
    {
    }

    public override void CloudLoadRequest(Action<CloudSaveRequestResult, CloudSaveMetaData> resultProcessing)
    {
        // Answers synchronously with in-game time 1, revision 1 and five zero bytes, so the
        // callback runs inside this call.
        resultProcessing(CloudSaveRequestResult.success, new CloudSaveMetaData(1,1).SetGameData(new byte[5]));
    }


}
