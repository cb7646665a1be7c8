/// <summary>
/// Implementers expose an integer id that can be both read and written.
/// </summary>
public interface IPostSummaryInfo
{
	int id
	{
		get;
		set;
	}
}
