/*
 * Easing signature that maps time, duration, overshoot or amplitude, and period to a float.
 */
namespace DG.Tweening
{
	public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);
}
