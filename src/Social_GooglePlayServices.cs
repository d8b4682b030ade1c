/*
 * Google Play Games implementation of Social_Controller. Cloud data lives in one saved game,
 * progress.sav, whose description holds revision:inGameTime. Loads and saves are chains of
 * platform callbacks, and _cloudSaveRoutine tracks the current step. A request made while another
 * is running is logged and dropped, and its callback is not called. Saving opens the file, commits
 * data and description, then reopens it so a conflict resolves toward the version just written.
 */
using System;

using LanteTra;
using LanteTra.Net.Request;
using LanteTra.Develop;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;


using GooglePlayGames.BasicApi.Events;

using System.Text;

public class Social_GooglePlayServices : Social_Controller
{
    /// <summary>
    /// Graphic representation of login user result;
    /// </summary>
    public static PlayGamesLocalUser googleLocalUser;

    /// <summary>
    /// ссылка на CloudManager
    /// </summary>
    public static Social_GooglePlayServices current { get; private set; }
    private IEventsClient eventsClient;
    private System.Text.Encoding utf8;

    /// <summary>
    /// Saved-game support is switched on in the configuration that InitializeInstance applies; the
    /// cloud methods below rely on the SavedGame client.
    /// </summary>
    public Social_GooglePlayServices() 
    {
        var clientConfiguration = new PlayGamesClientConfiguration.Builder()
               .EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(clientConfiguration);
        this.instance = PlayGamesPlatform.Instance;
        this.utf8 = Encoding.UTF8;
    }

    /// <summary>
    /// Инициализация и связь с активным контроллером соц-сети
    /// </summary>
    public static void Init() 
    {
        // Created once; later calls only make the same instance active again, so its state and
        // pending callbacks carry over.
        if (Social_GooglePlayServices.current == null)
        {
            Social_GooglePlayServices.current = new Social_GooglePlayServices();
        }

        Social_Controller.active = Social_GooglePlayServices.current;
    }

    /// <summary>
    /// Callback of the load in progress, replaced by each accepted CloudLoadRequest and called when
    /// its chain ends.
    /// </summary>
    private Action<CloudSaveRequestResult, CloudSaveMetaData> loadRequestProcessing;
    public PlayGamesPlatform instance { get; private set; }
    /// <summary>
    /// Data and numbers of the save in progress, kept so SavedGameOpened can write them once the
    /// file is open.
    /// </summary>
    private CloudSaveMetaData savedGameMetaData;

    private Action<bool> resultProcessing;

    public override bool cloudSaveAllow
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Description written by the last commit; SaveConflictResolve uses it to recognise the version
    /// just saved.
    /// </summary>
    private String lastSavedDescription;
    public override void CloudLoadRequest(Action<CloudSaveRequestResult, CloudSaveMetaData> resultProcessing)
    {
        // A busy controller returns without calling resultProcessing, so the caller gets no answer
        // for this request.
        if (this._cloudSaveRoutine != CloudSaveRoutine.idle)
        {
            Debug.Log("CloudSaveBuisy");
            return;
        }
        if (resultProcessing == null)
        {
            throw new System.Exception("resultProcessing must be not null");
        }
        this._cloudSaveRoutine = CloudSaveRoutine.openGameForLoading;
        var savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        this.loadRequestProcessing = resultProcessing;
        // Network-only read with manual conflicts: LoadConflictResolve picks a version when two
        // exist, then GameDataLoaded gets the result.
        savedGameClient.OpenWithManualConflictResolution("progress.sav", DataSource.ReadNetworkOnly, false, LoadConflictResolve, this.GameDataLoaded);
    }

    /// <summary>
    /// Keeps the version with the higher number before the colon, which SavedGameOpened writes as
    /// the revision. '7:3600' against '6:4000' keeps original with revision 7. A missing or leading
    /// colon, or text that won't parse, reads as 0, and equal numbers pick unmerged.
    /// </summary>
    private void LoadConflictResolve(IConflictResolver resolver,
       ISavedGameMetadata original, byte[] originalData,
       ISavedGameMetadata unmerged, byte[] unmergedData)
    {

        this._cloudSaveRoutine = CloudSaveRoutine.loadingConflictResolve;
        var originalObj = 0;
        var unmergedObj = 0;

        var originalIndex = original.Description.IndexOf(':');
        var unmergedIndex = unmerged.Description.IndexOf(':');
        if (originalIndex > 0)
        {
            int.TryParse(original.Description.Substring(0, originalIndex), out originalObj);
        }
        if (unmergedIndex > 0) 
        {
            int.TryParse(unmerged.Description.Substring(0, unmergedIndex), out unmergedObj);
        }

        if (originalObj > unmergedObj)
        {
            resolver.ChooseMetadata(original);
        }
        else
        {
            resolver.ChooseMetadata(unmerged);
        }
    }


    private void GameDataLoaded(SavedGameRequestStatus requestStatus, ISavedGameMetadata metaData)
    {
        var savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        if (requestStatus == SavedGameRequestStatus.Success)
        {
            // An open that succeeds but carries no description counts as an empty slot; only
            // described saves are read.
            if (metaData.Description != null)
            {
                this._cloudSaveRoutine = CloudSaveRoutine.readingLoadedGame;
                savedGameClient.ReadBinaryData(metaData, (state, data) =>
                {
                    // Back to idle before the callback, so the callback may start another request.
                    this._cloudSaveRoutine = CloudSaveRoutine.idle;
                    if (state == SavedGameRequestStatus.Success)
                    {
                        var parces = metaData.Description.Split(':');
                        int revision = 0;
                        int ingameTime = 0;
                        if (parces.Length == 2)
                        {
                            // The first field, the revision, goes into ingameTime and the second
                            // into revision. The constructor below takes them in swapped
                            // positions, so '7:3600' yields revision 7 and inGameTime 3600, as
                            // written. Any count of fields other than two leaves both at 0.
                            int.TryParse(parces[0], out ingameTime);
                            int.TryParse(parces[1], out revision);
                        }
                        var cloudMetaData = new CloudSaveMetaData(revision, ingameTime, metaData.LastModifiedTimestamp).SetGameData(
                            data);

                        this.loadRequestProcessing(CloudSaveRequestResult.success, cloudMetaData);
                    }
                    else
                    {
                        // A failed read is reported as nothing to load, not as unavailable.
                        this.loadRequestProcessing(CloudSaveRequestResult.nothingToLoad, null);
                    }
                });
            }
            else
            {
                // Here the callback runs before the state returns to idle, so a request started
                // inside it is dropped as busy.
                this.loadRequestProcessing(CloudSaveRequestResult.nothingToLoad, null);
                this._cloudSaveRoutine = CloudSaveRoutine.idle;
            }
        }
        else
        {
            // Open failure: the state goes idle first, then the warning and the unavailable result
            // follow.
            this._cloudSaveRoutine = CloudSaveRoutine.idle;
            DevTools.Report("game data load error " + requestStatus, " ", ReportLevel.warning);
            this.loadRequestProcessing(CloudSaveRequestResult.cloudSaveUnavailable, null);
        }
    }

    public override void CloudSaveRequest(int ingameTime, int revision, byte[] gameData, Action<bool> resultProcessing)
    {
        if (this._cloudSaveRoutine != CloudSaveRoutine.idle)
        {
            Debug.Log("CloudSaveBuisy");
            return;
        }
        // Kept per request; every later step of this save reports through it.
        this.resultProcessing = resultProcessing;
        this._cloudSaveRoutine = CloudSaveRoutine.openingGameForSaving;
        var savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        this.savedGameMetaData = new CloudSaveMetaData(ingameTime, revision).SetGameData(gameData);
        // Unmerged wins automatically on this open; the check against the written description
        // comes later in CheckOpenedGame.
        savedGameClient.OpenWithAutomaticConflictResolution("progress.sav",
           DataSource.ReadNetworkOnly,
           ConflictResolutionStrategy.UseUnmerged, SavedGameOpened);
    }

    private void SavedGameOpened(SavedGameRequestStatus requestStatus, ISavedGameMetadata metaData)
    {
        var savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        if (requestStatus == SavedGameRequestStatus.Success)
        {
            this._cloudSaveRoutine = CloudSaveRoutine.savingProcess;

            // Revision first, in-game time second: revision 7 with 3600 seconds gives '7:3600' and
            // a played time of one hour.
            lastSavedDescription = savedGameMetaData.revision +  ":" + savedGameMetaData.inGameTime;

            var updatedMetadata = new SavedGameMetadataUpdate.Builder()
               .WithUpdatedPlayedTime(System.TimeSpan.FromSeconds(savedGameMetaData.inGameTime))
               .WithUpdatedDescription(lastSavedDescription).Build();
            // OnSavedGameWritten continues the chain with the commit result.
            savedGameClient.CommitUpdate(metaData, updatedMetadata, savedGameMetaData.gameData, this.OnSavedGameWritten);

        }
        else
        {
            this._cloudSaveRoutine = CloudSaveRoutine.idle;
            this.resultProcessing(false);
            DevTools.Report("Opening SaveGame Error:" + requestStatus, " ", ReportLevel.warning);
        }
    }

    public void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            // Success is reported only after the reopen in CheckOpenedGame completes.
            this.CheckOpenedGame();
        }
        else
        {
            this._cloudSaveRoutine = CloudSaveRoutine.idle;
            this.resultProcessing(false);
            DevTools.Report("GameDataSaved Failed " + status, " ", ReportLevel.warning);
        }
    }

    /// <summary>
    /// Reopens progress.sav with manual resolution so that SaveConflictResolve settles any conflict
    /// the commit left. The completion reports true whatever its status, because the commit has
    /// already succeeded.
    /// </summary>
    private void CheckOpenedGame()
    {
        this._cloudSaveRoutine = CloudSaveRoutine.checkingSavedGame;
        var savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithManualConflictResolution("progress.sav",
           DataSource.ReadCacheOrNetwork,
           false, SaveConflictResolve, (requestStatus, metaData) =>
           {
               this.resultProcessing(true);
               this._cloudSaveRoutine = CloudSaveRoutine.idle;
           });
    }

    /// <summary>
    /// Keeps the version whose description equals the one just written. Otherwise it keeps the
    /// larger number after the colon, the in-game time, and a tie goes to original. With '8:4100'
    /// written, '7:3600' against '6:4000' picks unmerged for 4000. A description with no colon is
    /// parsed whole, since IndexOf returns -1 and the substring starts at 0.
    /// </summary>
    private void SaveConflictResolve(IConflictResolver resolver,
       ISavedGameMetadata original, byte[] originalData,
       ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        this._cloudSaveRoutine = CloudSaveRoutine.savingConflictResolve;
        var originalObj = 0;
        var unmergedObj = 0;

        int.TryParse(original.Description.Substring(original.Description.IndexOf(':') + 1), out originalObj);
        int.TryParse(unmerged.Description.Substring(unmerged.Description.IndexOf(':') + 1), out unmergedObj);


        if (original.Description == this.lastSavedDescription)
        {
            resolver.ChooseMetadata(original);
        }
        else if (unmerged.Description == this.lastSavedDescription)
        {
            resolver.ChooseMetadata(unmerged);
        }
        else if (originalObj >= unmergedObj)
        {
            LanteTra.Develop.DevTools.Report("Original " + original.Description, string.Empty, ReportLevel.log);
            resolver.ChooseMetadata(original);
        }
        else
        {
            LanteTra.Develop.DevTools.Report("Unmerged " + unmerged.Description, string.Empty, ReportLevel.log);
            resolver.ChooseMetadata(unmerged);
        }
    }
    #region achivements

    public override void Achivement_Unlock(string id, Action<bool> callback)
    {
        // Unlocking is a 100 percent progress report; Reset below sends 0.
        this.instance.ReportProgress(id, 100, callback);
    }

    public override void Achivement_SetProgress(string id, int progress, Action<bool> callback)
    {
        // progress is the whole percent computed in Achivement.SetProgress.
        this.instance.ReportProgress(id, progress, callback);
    }

    public override void Achivement_Reset(string id)
    {
        this.instance.ReportProgress(id, 0, (res) => { });
    }

    public override void Achivement_GetList(Action<IAchievement[]> callback)
    {
        // Achivement.SincAchivements receives the platform list through this callback.
        this.instance.LoadAchievements(callback);
    }
    #endregion

    /// <summary>
    /// Авторизация через гугл плей
    /// </summary>
    /// <param name="silent">Без выборов аккаунта</param>
    /// <param name="complited">колбек авторизации</param>
    public override void Authentication(bool silent, Action<bool> complited)
    {

        this.instance.Authenticate((success) =>
        {
            
            if (success)
            {
                var localPlayer = this.instance.localUser;
                // AvatarURL is read from the PlayGamesLocalUser view of the same user that becomes
                // localUser.
                googleLocalUser = localPlayer as PlayGamesLocalUser;
                Social_Controller.LoadLocalPlayerAvatar(googleLocalUser.AvatarURL);
                Social_Controller.localUser = localPlayer;

                complited(true);
                // Assigned after complited returns. Currency events recorded inside that callback
                // on a first sign-in meet a null client, and RegisterCurrencyStream's catch logs
                // the error.
                eventsClient = instance.Events;
            }
                else
                {
                    complited(false);
                }

        }, silent);
    }

    public override void Logout()
    {
        base.Logout();
        this.instance.SignOut();
    }




    public override void RegisterCurrencyStream(CurrencyStream stream, int amount)
    {
        // Events count only magnitude: -25 and 25 both add 25.
        var incremental = (uint)((amount > 0) ? amount : -amount);

        // Failures, including an unset eventsClient before sign-in, are logged as a warning and
        // don't reach the caller.
        try
        {
            switch (stream)
            {
                case CurrencyStream.unknown_In:
                    eventsClient.IncrementEvent("EVENT_ID_UNKNOWN_IN", incremental);
                    break;
                case CurrencyStream.unknown_Out:
                    eventsClient.IncrementEvent("EVENT_ID_UNKNOWN_OUT", incremental);
                    break;
                // Other streams are not sent to the platform.
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Register currency error: " + e.Message);
        }
        
    }
}
