/*
 * Single-argument callback. It is contravariant, so an object handler fits TweenCallback<string>.
 */
namespace DG.Tweening
{
	public delegate void TweenCallback<in T>(T value);
}
