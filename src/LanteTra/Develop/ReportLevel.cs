namespace LanteTra.Develop
{
	// how grave a DevTools report is: log is only listed, the others also flash on screen
	public enum ReportLevel
	{
		log,
		warning,
		error,
		critical
	}

	// how the player signed in (AuthResult.method); failed and none send him to the profile select
	public enum AuthMethod
	{
		none,
		failed
	}
}
