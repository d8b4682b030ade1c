// Stand-in for Google Play Games: the client configuration and its builder, the data source
// (GooglePlayGames.BasicApi).
namespace GooglePlayGames.BasicApi
{
	// Saved games live in one folder on this machine: the cache and the network are the same.
	public enum DataSource
	{
		ReadCacheOrNetwork,
		ReadNetworkOnly
	}

	public struct PlayGamesClientConfiguration
	{
		internal readonly bool savedGamesEnabled;

		PlayGamesClientConfiguration(Builder builder)
		{
			savedGamesEnabled = builder.savedGamesEnabled;
		}

		public class Builder
		{
			internal bool savedGamesEnabled;

			public Builder EnableSavedGames()
			{
				savedGamesEnabled = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(this);
			}
		}
	}
}
