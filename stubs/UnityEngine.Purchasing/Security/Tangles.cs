// Stand-in for the key files that Unity IAP generates into a game (GooglePlayTangle, AppleTangle).
// No key is written: Data() is empty, so CrossPlatformValidator refuses every receipt.
namespace UnityEngine.Purchasing.Security
{
	public class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}
}
