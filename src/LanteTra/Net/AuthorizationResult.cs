namespace LanteTra.Net
{
	// the answer of the api server to an authorization (RequestManager.ProcessAuthorizationAnswer)
	public enum AuthorizationResult
	{
		ok,
		failed,
		notAllowed
	}
}
