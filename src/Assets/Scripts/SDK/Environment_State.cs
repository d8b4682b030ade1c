namespace LanteTra
{
	// the steps of an environment's life, raised through DB.Events.Manager.Environment_StateChanged
	public enum Environment_State
	{
		activation,
		deactivation,
		sceneReady,
		sceneRemove,
		remove,
		removed
	}
}
