// Stands in for NGUI's UICamera: the event camera, and what the last event hit.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>Where the last touch or click landed, in world space.</summary>
	public static Vector3 lastWorldPosition;
	/// <summary>The object under the pointer.</summary>
	public static GameObject hoveredObject;

	public static bool IsHighlighted(GameObject go) { return hoveredObject != null && hoveredObject == go; }
}
