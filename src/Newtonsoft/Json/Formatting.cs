/*
 * Output layout: None is 0 and Indented is 1.
 */
namespace Newtonsoft.Json
{
	public enum Formatting
	{
		None,
		Indented
	}
}
