/*
 * At Start, instantiates the named prefab as a child of this object.
 */
using UnityEngine;

/// <summary>
/// 预设加载器
/// </summary>
public class Prefabload : MonoBehaviour 
{
	/// 预设图
	public string prefab = string.Empty;

	void Start() 
	{
		if (!string.IsNullOrEmpty(prefab))
		{
			GameObject child = NGUITools.AddChild(gameObject, ResLoader.Load(prefab) as GameObject);

			// A name without a slash is used as is. Otherwise the first slash is kept, so "ui/box"
			// becomes "/box".
			child.name = prefab.IndexOf("/") < 0 ? prefab : prefab.Substring(prefab.IndexOf("/"));
		}
	}

	void Update() {}
}
