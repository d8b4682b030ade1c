// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): the signed-in player's
// saved games kept as files in a folder on this machine.
// Setting: GPG_SAVE_DIR (default: the "playgames" folder in GAME_DATA_DIR, itself default ~/.dragracing);
// one sub-folder per player. A saved game <name> is the file <name> (its data) and <name>.meta (version,
// played time in seconds, description). A commit made from an older version than the one stored (another
// device saved in between) is kept as <name>.unmerged: the next open reports the conflict.
using System;
using System.Globalization;
using System.IO;

namespace GooglePlayGames.BasicApi.SavedGame
{
	class SavedGameMetadata : ISavedGameMetadata
	{
		internal readonly string filename;
		internal readonly int version;

		public string Description { get; private set; }
		public TimeSpan TotalTimePlayed { get; private set; }
		public DateTime LastModifiedTimestamp { get; private set; }

		internal SavedGameMetadata(string filename, int version, string description, TimeSpan totalTimePlayed, DateTime lastModified)
		{
			this.filename = filename;
			this.version = version;
			Description = description;
			TotalTimePlayed = totalTimePlayed;
			LastModifiedTimestamp = lastModified;
		}
	}

	class SavedGameClient : ISavedGameClient
	{
		const string Unmerged = ".unmerged";

		readonly PlayGamesPlatform platform;

		internal SavedGameClient(PlayGamesPlatform platform)
		{
			this.platform = platform;
		}

		string PlayerFolder()
		{
			string dataDir = PlayGamesPlatform.Setting("GAME_DATA_DIR",
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dragracing"));
			string folder = Path.Combine(PlayGamesPlatform.Setting("GPG_SAVE_DIR", Path.Combine(dataDir, "playgames")), platform.playerId);
			Directory.CreateDirectory(folder);
			return folder;
		}

		// the stored copy (suffix "") or the unmerged one; null if there is none
		SavedGameMetadata Read(string filename, string suffix)
		{
			string path = Path.Combine(PlayerFolder(), filename + suffix);
			if (!File.Exists(path + ".meta"))
				return suffix.Length == 0 ? new SavedGameMetadata(filename, 0, null, TimeSpan.Zero, DateTime.MinValue) : null;
			string[] lines = File.ReadAllLines(path + ".meta");
			return new SavedGameMetadata(filename,
				int.Parse(lines[0], CultureInfo.InvariantCulture),
				lines.Length > 2 ? lines[2] : null,
				TimeSpan.FromSeconds(double.Parse(lines[1], CultureInfo.InvariantCulture)),
				File.GetLastWriteTime(path));
		}

		byte[] ReadData(SavedGameMetadata metadata, string suffix)
		{
			string path = Path.Combine(PlayerFolder(), metadata.filename + suffix);
			return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
		}

		void Write(string filename, string suffix, int version, string description, TimeSpan played, byte[] data)
		{
			string path = Path.Combine(PlayerFolder(), filename + suffix);
			File.WriteAllBytes(path, data);
			string meta = version.ToString(CultureInfo.InvariantCulture) + "\n" + played.TotalSeconds.ToString(CultureInfo.InvariantCulture);
			if (description != null)
				meta += "\n" + description;
			File.WriteAllText(path + ".meta", meta);
		}

		// Keeps the chosen copy as the stored one and drops the other.
		void Resolve(SavedGameMetadata original, SavedGameMetadata chosen)
		{
			string path = Path.Combine(PlayerFolder(), original.filename);
			if (chosen != original)
				Write(original.filename, string.Empty, original.version + 1, chosen.Description, chosen.TotalTimePlayed, ReadData(chosen, Unmerged));
			File.Delete(path + Unmerged);
			File.Delete(path + Unmerged + ".meta");
		}

		class Resolver : IConflictResolver
		{
			readonly SavedGameClient client;
			readonly SavedGameMetadata original;
			readonly SavedGameMetadata unmerged;
			readonly Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback;

			public Resolver(SavedGameClient client, SavedGameMetadata original, SavedGameMetadata unmerged,
				Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
			{
				this.client = client;
				this.original = original;
				this.unmerged = unmerged;
				this.completedCallback = completedCallback;
			}

			public void ChooseMetadata(ISavedGameMetadata chosenMetadata)
			{
				if (chosenMetadata != original && chosenMetadata != unmerged)
					throw new ArgumentException("Chosen metadata is neither of the conflicting copies");
				client.Resolve(original, (SavedGameMetadata)chosenMetadata);
				NextFrame.Run(() => completedCallback(SavedGameRequestStatus.Success, client.Read(original.filename, string.Empty)));
			}
		}

		/// <summary>
		/// The data source and the resolution strategy are ignored in this stub: a pending unmerged
		/// copy always replaces the stored one. Google Play Games instead picks between the
		/// conflicting copies by the strategy given, for example the longest played time or the
		/// original.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
			ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			if (!platform.authenticated)
			{
				NextFrame.Run(() => callback(SavedGameRequestStatus.AuthenticationError, null));
				return;
			}
			SavedGameMetadata original = Read(filename, string.Empty);
			SavedGameMetadata unmerged = Read(filename, Unmerged);
			if (unmerged != null)
			{
				// UseUnmerged
				Resolve(original, unmerged);
				original = Read(filename, string.Empty);
			}
			NextFrame.Run(() => callback(SavedGameRequestStatus.Success, original));
		}

		/// <summary>
		/// The data source is ignored here, so every open reads the local files. The Google Play
		/// Games client uses it to choose between its cache and the network.
		/// </summary>
		public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
			ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
		{
			if (!platform.authenticated)
			{
				NextFrame.Run(() => completedCallback(SavedGameRequestStatus.AuthenticationError, null));
				return;
			}
			SavedGameMetadata original = Read(filename, string.Empty);
			SavedGameMetadata unmerged = Read(filename, Unmerged);
			if (unmerged == null)
			{
				NextFrame.Run(() => completedCallback(SavedGameRequestStatus.Success, original));
				return;
			}
			NextFrame.Run(() => conflictCallback(new Resolver(this, original, unmerged, completedCallback),
				original, prefetchDataOnConflict ? ReadData(original, string.Empty) : null,
				unmerged, prefetchDataOnConflict ? ReadData(unmerged, Unmerged) : null));
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			if (!platform.authenticated)
			{
				NextFrame.Run(() => completedCallback(SavedGameRequestStatus.AuthenticationError, null));
				return;
			}
			NextFrame.Run(() => completedCallback(SavedGameRequestStatus.Success, ReadData((SavedGameMetadata)metadata, string.Empty)));
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			if (!platform.authenticated)
			{
				NextFrame.Run(() => callback(SavedGameRequestStatus.AuthenticationError, null));
				return;
			}
			var opened = (SavedGameMetadata)metadata;
			string description = updateForMetadata.descriptionUpdated ? updateForMetadata.newDescription : opened.Description;
			TimeSpan played = updateForMetadata.newPlayedTime ?? opened.TotalTimePlayed;
			SavedGameMetadata stored = Read(opened.filename, string.Empty);
			if (stored.version != opened.version)
			{
				// saved elsewhere since this copy was opened: kept apart, the next open reports the conflict
				Write(opened.filename, Unmerged, opened.version + 1, description, played, updatedBinaryData);
				NextFrame.Run(() => callback(SavedGameRequestStatus.Success, Read(opened.filename, Unmerged)));
				return;
			}
			Write(opened.filename, string.Empty, opened.version + 1, description, played, updatedBinaryData);
			NextFrame.Run(() => callback(SavedGameRequestStatus.Success, Read(opened.filename, string.Empty)));
		}
	}
}
