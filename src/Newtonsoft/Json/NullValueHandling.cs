/*
 * Include is 0, so an unset value means Include. Ignore is 1.
 */
namespace Newtonsoft.Json
{
	public enum NullValueHandling
	{
		Include,
		Ignore
	}
}
