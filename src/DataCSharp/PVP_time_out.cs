//Don't Edit this code
using LitJson;

namespace DataCSharp
{
	class PVP_time_out
	{
		public PVP_time_out()
		{
		}
		/// <summary>
		/// Two records whose key field repeats the object key; both values are the string "1.0".
		/// </summary>
		public static string txt = "{\"damage_score\":{\"key\":\"damage_score\",\"value\":\"1.0\"},\"heal_score\":{\"key\":\"heal_score\",\"value\":\"1.0\"}}"; 
	}
}
