/*
 * Plays a Spine box animation. After a short delay the box drops in and a looping shake is queued.
 * When the drop ends, a click on the black object becomes possible, and that click plays "open".
 * When the open track ends, onOpen is raised. Play can run again: allowClick and the handlers on
 * the Spine AnimationState are reset on each run.
 */
using UnityEngine;
using System.Collections;
using Spine;
using Spine.Unity;

public class OpenBoxController : MonoBehaviour
{
	public delegate void onOpenCallback();
	
	public onOpenCallback onOpen;
	public Transform black;
	public SkeletonAnimation ani;
	private bool allowClick = false;

	void Start ()
	{
		Play();
	}

	void Update ()
	{
		
	}

	void OnEnable()
	{

	}

	void OnDisable()
	{

	}

	void Awake()
	{

	}
	
	public void Play()
	{
		StartCoroutine(doPlay());
	}
	
	IEnumerator doPlay()
	{
		yield return new WaitForSeconds(0.2f);

		if (ani == null)
			yield break;

		// Resetting the pose and clearing the tracks drops any state left from an earlier play.
		// "down" is then set as the track animation, and "shake" is queued after it as a loop with
		// a 0.5 delay argument.
		ani.skeleton.SetToSetupPose();
		ani.state.ClearTracks();
		ani.AnimationName = "down";
		ani.AnimationState.AddAnimation(0, "shake", true, 0.5f);
		allowClick = false;
		Spine.AnimationState.StartEndDelegate start = delegate(Spine.AnimationState state, int trackIndex)
		{
			if (state.ToString() == "down")
				Debug.Log("down start");
			if (state.ToString() == "shake")
				Debug.Log("shake start");
			if (state.ToString() == "open")
				Debug.Log("open start");
		};
		Spine.AnimationState.StartEndDelegate end = delegate(Spine.AnimationState state, int trackIndex)
		{
			if (state.ToString() == "down")
			{
				Debug.Log("down end");
				// Play resets allowClick to false, so the click handler is installed at most once
				// per play, even if this end event fires again.
				if (!allowClick)
				{
					allowClick = true;
					Util.OnClick(black, delegate(GameObject go)
					{
						Debug.Log("ready open");

						ani.AnimationName = string.Empty;
						ani.AnimationState.SetAnimation(0, "open", false);
						// Swapping in an empty handler stops further clicks from restarting
						// "open".
						Util.OnClick(black, delegate(GameObject goo) {}, false);
					}, false);
				}
			}
			if (state.ToString() == "shake")
				Debug.Log("shake end");
			if (state.ToString() == "open")
			{
				Debug.Log("open end");

				// The onOpen callback is optional; when it is null, the open end is only logged.
				if (onOpen != null)
					onOpen();
			}
		};
		ani.state.Start -= start;
		ani.state.Start += start;
		ani.state.End -= end;
		ani.state.End += end;

		ani.gameObject.SetActive(true);

		yield return new WaitForSeconds(0.1f);

		// The scale is set 0.1 seconds after activation, to 100 on each axis.
		ani.transform.localScale = Vector3.one * 100f;
	}

	void Stop()
	{
		// Does nothing when ani or its skeleton is missing. Otherwise it clears the animation name
		// and hides the animation object.
		if (ani == null || ani.skeleton == null)
			return;

		ani.AnimationName = string.Empty;
		ani.gameObject.SetActive(false);
	}
}
