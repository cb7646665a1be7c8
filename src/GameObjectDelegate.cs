/*
 * Static holder for a nested delegate type that takes one UnityEngine GameObject.
 */
using UnityEngine;

public static class GameObjectDelegate
{
	public delegate void _GameObject(GameObject obj);
}
