/*
 * Exposes a line number and position, and HasLineInfo reports whether they are available.
 */
namespace Newtonsoft.Json
{
	public interface IJsonLineInfo
	{
		int LineNumber
		{
			get;
		}

		int LinePosition
		{
			get;
		}

		bool HasLineInfo();
	}
}
