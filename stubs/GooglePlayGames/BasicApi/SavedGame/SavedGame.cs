// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): the client's interface,
// metadata, its update and builder, conflict resolution, request status.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
	/// <summary>
	/// This stub has only two of the plugin's request statuses, and the plugin's timeout, internal
	/// and bad-input errors never occur here.
	/// </summary>
	public enum SavedGameRequestStatus
	{
		Success,
		AuthenticationError
	}

	/// <summary>
	/// This stub has only UseUnmerged, whereas the plugin also offers strategies such as keeping
	/// the original or the longest playtime.
	/// </summary>
	public enum ConflictResolutionStrategy
	{
		UseUnmerged
	}

	public interface ISavedGameMetadata
	{
		string Description { get; }
		TimeSpan TotalTimePlayed { get; }
		DateTime LastModifiedTimestamp { get; }
	}

	public interface IConflictResolver
	{
		void ChooseMetadata(ISavedGameMetadata chosenMetadata);
	}

	public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData,
		ISavedGameMetadata unmerged, byte[] unmergedData);

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source,
			ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

		void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
			ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}

	public struct SavedGameMetadataUpdate
	{
		internal readonly bool descriptionUpdated;
		internal readonly string newDescription;
		internal readonly TimeSpan? newPlayedTime;

		SavedGameMetadataUpdate(Builder builder)
		{
			descriptionUpdated = builder.descriptionUpdated;
			newDescription = builder.newDescription;
			newPlayedTime = builder.newPlayedTime;
		}

		public class Builder
		{
			internal bool descriptionUpdated;
			internal string newDescription;
			internal TimeSpan? newPlayedTime;

			public Builder WithUpdatedDescription(string description)
			{
				descriptionUpdated = true;
				newDescription = description;
				return this;
			}

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
			{
				this.newPlayedTime = newPlayedTime;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate(this);
			}
		}
	}
}
