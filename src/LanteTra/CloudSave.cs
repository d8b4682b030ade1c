namespace LanteTra
{
	// the step a cloud save or load of the social controller is at
	public enum CloudSaveRoutine
	{
		/// <summary>
		/// As the default value, 0, a new field reads as idle.
		/// </summary>
		idle,
		openingGameForSaving,
		savingConflictResolve,
		savingProcess,
		openGameForLoading,
		loadingConflictResolve,
		readingLoadedGame,
		checkingSavedGame
	}

	// the result of a cloud load request
	public enum CloudSaveRequestResult
	{
		success,
		nothingToLoad,
		cloudSaveUnavailable
	}
}
