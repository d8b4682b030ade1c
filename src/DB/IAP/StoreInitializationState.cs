namespace DB.IAP
{
	// 0 while the store is not initialized yet
	public enum StoreInitializationState
	{
		success = 1,
		/// <summary>
		/// ProcessProducts treats only these two values as final; any other value queues the
		/// handler.
		/// </summary>
		failed = 2
	}
}
