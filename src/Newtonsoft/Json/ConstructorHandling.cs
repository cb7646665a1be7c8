/*
 * Default is 0 and AllowNonPublicDefaultConstructor is 1.
 */
namespace Newtonsoft.Json
{
	public enum ConstructorHandling
	{
		Default,
		AllowNonPublicDefaultConstructor
	}
}
