/*
 * Runs the player's garage and keeps the local save in step with a cloud copy. The constructor
 * sets the static current, locks the garage atlas, builds the garage GUI, and requests cloud data
 * unless the progress was already loaded from the cloud. ProcessCloudData accepts a cloud save
 * only if its revision is newer than the local root revision and it parses. It then waits in
 * waitConflictResolve and shows a revision selector: immediately if the garage is active,
 * otherwise at the next Activation. While up to date, Activation uploads a new cloud save once
 * enough in-game time has passed. LoadGarage swaps this environment in after its bundle loads.
 */
using System;
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using LanteTra.Net;
using LanteTra.Develop;

using DB.Physic.Car;

using DB.Progress;
using DB.Progress.MetaData;

using UnityEngine;

using DB.Cars;

using DB.GUI.Controllers;

namespace DB.Environments
{
	public class OwnerGarage : Garage
	{

		public GameObject pGO;
		public static OwnerGarage current;
		public DB.GUI.Controllers.OwnerGarage garageGUI;

		private CloudSincrinizationState _cloudState;

		private bool testinited;

		public OwnerGarage()
		{
			current = this;

			// Locked here and released in Remove after base removal.
			Atlas garageAtlas = Atlas.LockTemporary("texture/gui/atlas/garage/", "garage");
			
			gui = garageGUI = new DB.GUI.Controllers.OwnerGarage(this);
			gui.camera3d = camera3d;

			garageCamera.AppendGUIController(gui.rootNode);

			if (!GameProgress.loadedFromCloud)
			{
				CheckCloudSave();
			}
			else
			{
				_cloudState = CloudSincrinizationState.upToDate;
			}
		}

		public CloudSincrinizationState cloudState
		{
			get
			{
				return _cloudState;
			}
		}
		
		public override void Activation ()
		{
			base.Activation ();

			if (_cloudState == CloudSincrinizationState.upToDate)
			{
				// Example: with lastCloudSave 3700 and ingameTime 5000, 3700 < 3800, so a save
				// starts, provided no cloud save routine is already running.
				if (GameMetaData.cloudSave.lastCloudSave < Statistics.ingameTime - 1200 &&
				    Social_Controller.active.cloudSaveRoutine == CloudSaveRoutine.idle)
				{
					CloudSaveRequest();
				}
			}
			else
			{
				// cloudMetadata is set only by a newer cloud revision that parses, so a failed or
				// pending request shows nothing here.
				if (cloudMetadata != null)
				{
					ShowRevisionSelector();
				}
			}
		}

		private void CheckCloudSave()
		{
			_cloudState = CloudSincrinizationState.updatingCloudData;
			Social_Controller.active.CloudLoadRequest (ProcessCloudData);
		}

		private CloudSaveMetaData cloudMetadata;

		private void ProcessCloudData(CloudSaveRequestResult cloudResult, CloudSaveMetaData cloudMetadata)
		{
			if (cloudResult == CloudSaveRequestResult.success)
			{
				// A cloud revision that is not newer than the local root revision leaves nothing
				// to resolve.
				if (cloudMetadata.revision <= GameMetaData.cloudSave.rootRevision)
				{
					_cloudState = CloudSincrinizationState.upToDate;
					return;
				}

				this.cloudMetadata = cloudMetadata;

				try
				{
					this.cloudMetadata.SetJSON(GameProgress.ParseBinaryToJSON(this.cloudMetadata.gameData));
				}
				catch(Exception e)
				{
					// A parse failure drops the cloud data and leaves the state at
					// updatingCloudData.
					this.cloudMetadata = null;
					DevTools.Report("CloudData parse Error", "Exception: " + e.Message, LanteTra.Develop.ReportLevel.error);
					return;
				}

				_cloudState = CloudSincrinizationState.waitConflictResolve;

				// If the garage is not active yet, Activation shows the selector later.
				if (activated)
				{
					ShowRevisionSelector();
				}
			}
		}
		
		private void ShowRevisionSelector()
		{
			// The state is set to upToDate before the selector opens, so later activations do not
			// reopen it.
			_cloudState = CloudSincrinizationState.upToDate;
			new GUI.Garage.GameRevisionSelector(cloudMetadata, CloudConflictResolved);
		}
		
		private void CloudConflictResolved(bool isCloud)
		{
			_cloudState = CloudSincrinizationState.upToDate;
			cloudMetadata = null;
		}

		public void CloudSaveRequest()
		{
			// Revision and time are captured before the asynchronous request, so the callback
			// stores the values that were actually sent.
			int rootRevision = GameMetaData.cloudSave.currentRevision;
			int saveGT = Statistics.ingameTime;
			byte[] data = GameProgress.GetProgressSaveData();
			
			Social_Controller.active.CloudSaveRequest(saveGT, rootRevision, data, delegate(bool success)
			                                          {
				GameMetaData.cloudSave.rootRevision = rootRevision;
				GameMetaData.cloudSave.lastCloudSave = saveGT;
		
				GameProgress.ForseSave();
			});
		}

		public override void Update()
		{
			base.Update();
		}

		public static void LoadGarage(System.Action<OwnerGarage> onReady)
		{
			BundleManager.LoadBundle("location/loc_garage", "playerGarage", 
			(BundleDescription b) => 
			{
				SoundManager.ReleaseSharedListener();
				
				// The current environment is popped before the garage is pushed; onReady then
				// receives the new garage.
				LanteTra.Environment.PopEnvironment();
				
				OwnerGarage env = new OwnerGarage();
				LanteTra.Environment.PushEnvironment(env);
				
				if (onReady != null)
				{
					onReady(env);
				}
			});
		}

		public override void Remove ()
		{
			base.Remove ();
			Atlas.UnlockTemporary("garage");
		}
	}
}
