//Don't Edit this code
using LitJson;

namespace DataCSharp
{
	/// <summary>
	/// JSON object of eleven records keyed "0" to "10". Each count repeats its key, and cost is
	/// also a string that never falls as count rises: key "6" gives "150" and key "10" gives "200".
	/// </summary>
	class PVPStoreRefreshCost
	{
		public PVPStoreRefreshCost()
		{
		}
		public static string txt = "{\"0\":{\"count\":\"0\",\"cost\":\"50\"},\"1\":{\"count\":\"1\",\"cost\":\"50\"},\"2\":{\"count\":\"2\",\"cost\":\"100\"},\"3\":{\"count\":\"3\",\"cost\":\"100\"},\"4\":{\"count\":\"4\",\"cost\":\"100\"},\"5\":{\"count\":\"5\",\"cost\":\"100\"},\"6\":{\"count\":\"6\",\"cost\":\"150\"},\"7\":{\"count\":\"7\",\"cost\":\"150\"},\"8\":{\"count\":\"8\",\"cost\":\"150\"},\"9\":{\"count\":\"9\",\"cost\":\"150\"},\"10\":{\"count\":\"10\",\"cost\":\"200\"}}"; 
	}
}
