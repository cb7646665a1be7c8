/*
 * OptOut is 0, so it is the default value, and OptIn is 1.
 */
namespace Newtonsoft.Json
{
	public enum MemberSerialization
	{
		OptOut,
		OptIn
	}
}
