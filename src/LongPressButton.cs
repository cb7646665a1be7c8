/*
 * Adds long-press and release callbacks to an NGUI object by timing how long it has been held.
 */
using UnityEngine;

public class LongPressButton : MonoBehaviour
{
	public float LongPressDuration = 1f;
	public GODelegate OnLongPress;
	public GODelegate OnRelease;
	
	private float pressTime;
	private bool isPressed;
	
	void Start()
	{
		// The timer is reset on both press and release; a release fires OnRelease only if the hold
		// lasted longer than LongPressDuration.
		UIEventListener.Get(gameObject).onPress += (go, pressed)=>{
			isPressed = pressed;
			if(!pressed && pressTime > LongPressDuration)
			{
				if(OnRelease != null)
					OnRelease(gameObject);
			}
			pressTime = 0;
		};
	}
	
	/// <summary>
	/// Returns the existing component on the object, or adds one, so repeated calls share the same
	/// timer.
	/// </summary>
	public static LongPressButton Get(GameObject go)
	{
		var lpb = go.GetComponent<LongPressButton>();
		if(lpb == null)
			lpb = go.AddComponent<LongPressButton>();
		return lpb;
	}
	
	void Update()
	{
		pressTime += Time.deltaTime;
		// Fires once per press: with a duration of 1, OnLongPress fires after about 1 second, and
		// clearing isPressed stops it firing again while the button is still held.
		if(isPressed && pressTime >= LongPressDuration)
		{
			isPressed = false;
			if(OnLongPress != null)
				OnLongPress(gameObject);
		}
	}
	
	public delegate void GODelegate(GameObject go);
}
