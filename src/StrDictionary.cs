namespace C2CS
{
	/// <summary>
	/// Language table keys read by name.
	/// </summary>
	public static class StrDictionary
	{
		public const string str_10562 = "str_10562";
		public const string str_10563 = "str_10563";
		public const string str_10564 = "str_10564";
		public const string str_10565 = "str_10565";
		public const string str_30060 = "str_30060";
	}
}
