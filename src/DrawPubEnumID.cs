/// <summary>
/// Ids of the draw pools in the draw table; 1001 is the default pool.
/// </summary>
public enum DrawPubEnumID
{
	CoinPool = 1002
}
