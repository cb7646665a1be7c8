/*
 * Getter delegate that returns a T. It is covariant, so a string getter fits DOGetter<object>.
 */
namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
}
