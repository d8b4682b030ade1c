namespace LanteTra.Tools.Unity
{
	// the studio's checks; SuspensionTool and Decal import it (alias, using static) and call none of them
	public static class Assert
	{
	}
}
