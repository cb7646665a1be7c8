/*
 * Plugin option types expose one parameterless Reset method.
 */
namespace DG.Tweening.Plugins.Options
{
	public interface IPlugOptions
	{
		void Reset();
	}
}
