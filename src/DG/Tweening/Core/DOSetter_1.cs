/*
 * Setter delegate that takes the new T. The in modifier makes it contravariant in T.
 */
namespace DG.Tweening.Core
{
	public delegate void DOSetter<in T>(T pNewValue);
}
