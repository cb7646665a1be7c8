/*
 * Shows the image child while one of the listed target colliders overlaps this trigger, and hides
 * it when that collider leaves. Start hides the image first. OnTriggerStay switches it on during
 * every physics step of the overlap, OnTriggerExit switches it off, and OnTriggerEnter only logs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 小喇叭控制
/// </summary>
public class NoticeBox : MonoBehaviour
{
	/// 碰撞触发目标
	public List<BoxCollider> targets;
	/// 图片引用
	public Transform image;

	void Start()
	{
		if (image != null)
			Util.SetActiveSafe(image, false);
	}

	void Update()
	{

	}

	void OnTriggerEnter(Collider box)
	{
		if (targets == null)
			return;
		if (targets.Count == 0)
			return;
		if (image == null)
			return;
		// A collider passes only if its GameObject matches a listed target's GameObject. Any other
		// collider is ignored.
		if (targets.FindAll(o=>o.gameObject == box.gameObject).Count == 0)
			return;

		Debug.Log(box.gameObject.name + "enter");
	}

	void OnTriggerExit(Collider box)
	{
		if (targets == null)
			return;
		if (targets.Count == 0)
			return;
		if (image == null)
			return;
		if (targets.FindAll(o=>o.gameObject == box.gameObject).Count == 0)
			return;

		Util.SetActiveSafe(image, false);
	}

	void OnTriggerStay(Collider box)
	{
		if (targets == null)
			return;
		if (targets.Count == 0)
			return;
		if (image == null)
			return;
		if (targets.FindAll(o=>o.gameObject == box.gameObject).Count == 0)
			return;

		Util.SetActiveSafe(image, true);
	}
}
