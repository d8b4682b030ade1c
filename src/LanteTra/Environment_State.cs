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
		// the screen returned to when the one above it is removed (PopEnvironment raises activation for it)
		removed = activation
	}
}
