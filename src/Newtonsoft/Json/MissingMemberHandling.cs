/*
 * Ignore is 0, so an unset value means Ignore. Error is 1.
 */
namespace Newtonsoft.Json
{
	public enum MissingMemberHandling
	{
		Ignore,
		Error
	}
}
