/*
 * Log levels: Default is 0, Verbose 1 and ErrorsOnly 2.
 */
namespace DG.Tweening
{
	public enum LogBehaviour
	{
		Default,
		Verbose,
		ErrorsOnly
	}
}
