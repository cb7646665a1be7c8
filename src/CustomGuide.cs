/*
 * Drives the on-screen side of a step-by-step tutorial. GuideStep holds one step's target name,
 * text and callbacks. Guider sits on a target UI object and, when marked, adds a pointer and a
 * clipped mask around it. CustomGuide is the tip popup placed near that target. GuideManager marks
 * a Guider, and a tap on it (or on a full-screen popup) calls controlTapped, which unmarks it and
 * asks GuideManager to finish the step; each Guider that starts also asks GuideManager to retry
 * its pending step.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;

#region define GuideConfiguration
	/// <summary>
	/// A step either names a control to highlight, or leaves control null and waits for a callback
	/// registered by an Init delegate; GuideManager.playStep pauses on any step whose control is
	/// null until something finishes it.
	/// </summary>
	public class GuideStep
	{
		public delegate void GuildEvent(GameObject obj);

		public delegate void Init();
		/// <summary>
		/// Compared with GuideManager.currentContinueId by event callbacks, so each acts only while
		/// its own step is first in the queue; many steps use 0.
		/// </summary>
		public int id4continue;
		//action on control when triggered
		public GuildEvent onFinish;
		//action on control when activate
		public GuildEvent onStart;
		//control which will be called
		public string control;
		//words shown
		public string words;
		//target type
		public bool targetIsButton = true;
		public Vector2 highlightSize;
		public GuideStep(int id, string c, string w, GuildEvent ev = null, GuildEvent start = null)
		{
			control = c;
			words = w;
			onFinish = ev;
			onStart = start;
			id4continue = id;
		}
		/// <summary>
		/// control stays null here, so playStep only pauses on such a step.
		/// </summary>
		public GuideStep(string w, GuildEvent ev = null)
		{
			words = w;
			onFinish = ev;
			targetIsButton = false;
		}		
		/// <summary>
		/// The Init delegate runs during construction, so its event listeners are registered as
		/// soon as a step list is built, even for steps later filtered out.
		/// </summary>
		public GuideStep(int id, Init init)
		{
			id4continue = id;
			if (init != null) init();
		}
	}
#endregion

public class CustomGuide : MonoBehaviour
{
	bool ready = false;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// show tip, and wait for sender.controlTapped() to return a signal
	/// </summary>
	public void Reload(string content, UIAnchor.Side side, GameObject sender, bool enableTap, System.Action<Guider> customFinish, bool flip = false)
	{
		CustomGuide[] items = FindObjectsOfType<CustomGuide>();

		// Bottom puts the tip 365 units below centre; every other side centres it.
		if (side == UIAnchor.Side.Bottom)
		{
			transform.localPosition = new Vector3(0, -365, transform.localPosition.z);
		}
		else
		{
			transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
		}
		// Order 50 is above the 20 that Guider.marked gives the mask panel, keeping the tip in
		// front of the mask.
		GetComponent<UIPanel>().sortingOrder = 50;
		
		GetComponentInChildren<UILabel>().text = content;
		// When tapping anywhere is allowed, the full-screen collider from box catches the tap;
		// otherwise it is off and taps reach the target.
		box.enabled = enableTap;

		Guider g = sender.GetComponent<Guider>();
		// Without a Guider on the sender the text is shown but no finish is wired.
		if (g == null) return;
		// The target is normally already marked by playStep; marking again reuses pointer and mask
		// and re-enables the target's own collider.
		g.marked = true;
		if (enableTap)
		{
			g.hideFinger(flip);
			// Must come after the marking above, which switches this collider on; turning it off
			// leaves the popup as the only place to tap.
			BoxCollider boxCollider = g.transform.GetComponent<BoxCollider>();
			if (boxCollider != null)
			{
				boxCollider.enabled = false;
			}
			Util.OnClick(transform, go =>
			{
				if (boxCollider != null) boxCollider.enabled = true;
				g.controlTapped();
			});
		}
		else
		{
			// The target's click also reaches the handler playStep added; controlTapped acts only
			// while marked, so a customFinish calling it does not advance twice.
			UIEventListener
				.Get(sender)
				.onClick += go =>
				{
					if (customFinish != null)
					{					
						customFinish(g);
					}
				};
		}
	}

	/// <summary>
	/// Adds a 1280-unit cube collider on first use, then keeps returning it.
	/// </summary>
	BoxCollider box
	{
		get
		{
			if (GetComponent<BoxCollider>() == null)
			{
				gameObject.AddComponent<BoxCollider>().size = Vector3.one * 1280;
			}
			return GetComponent<BoxCollider>();
		}
	}
}

#region define target, create seacher
public class Guider : MonoBehaviour
{
		public readonly int id;

		GameObject finger;
		GameObject mask;

		public bool endedStep;

		GameObject root;
		
		
		/// <summary>
		/// Setting true builds the pointer and a single mask under the UI root and clips the mask
		/// to the target's collider; setting false destroys both.
		/// </summary>
		public bool marked
		{
			get { return _marked; }
			set
			{
				_marked = value;
				if (marked)
				{
					if (finger == null)
					{
						finger = NGUITools.AddChild(gameObject, ResLoader.Load("guider/GuiderFinger") as GameObject);
						finger.GetComponentInChildren<UIWidget>().depth = 100;
						finger.name = "finger";
					}
					if (mask == null)
					{
						root = NGUITools.GetRoot(gameObject);
						// A mask left by another Guider under the same root is removed first, so
						// one highlight exists at a time.
						Transform tran = root.transform.FindChild("mask");
						if (tran != null)
						{
							Destroy(tran.gameObject);
						}					
						mask = NGUITools.AddChild(root, ResLoader.Load("guider/GuiderMask") as GameObject);
						mask.GetComponent<UIPanel>().depth = 100;
						mask.GetComponent<UIPanel>().sortingOrder = 20;
						mask.name = "mask";
					}
					BoxCollider box = GetComponent<BoxCollider>();
					if (box != null)
					{
						//highlight rule: BoxCollider is activated then
						box.enabled = true;
						// The clip is a square twice the collider's larger side, scaled by x only:
						// a 100 by 60 collider at scale 1 gives a 200 by 200 opening centred on
						// it.
						float ms = Mathf.Max(box.size.x, box.size.y) * 2 * box.transform.localScale.x;						mask.GetComponent<UIPanel>().baseClipRegion = new Vector4(box.center.x, box.center.y, ms, ms);
						finger.transform.localPosition = new Vector3(box.center.x, box.center.y, 0);
					}
					else
					{
						//compatible bottom box
						var boxs = GetComponentsInChildren<BoxCollider>();
						// Each child collider overwrites the clip and pointer position, so the
						// last one found decides the highlight.
						foreach(var b in boxs)
						{
							b.enabled = true;
							float ms = Mathf.Max(b.size.x, b.size.y) * 2 * b.transform.localScale.x;							mask.GetComponent<UIPanel>().baseClipRegion = new Vector4(b.center.x, b.center.y, ms, ms);
							finger.transform.localPosition = new Vector3(b.center.x, b.center.y, 0);
						}
					}

					//precondition
					UIDragScrollView uIDragScrollView = GetComponent<UIDragScrollView>();
					// Drag scrolling stays off while marked; GuideManager.colliderState(true)
					// turns it back on.
					if (uIDragScrollView != null)
					{
						uIDragScrollView.enabled = false;
					}
				}
				else
				{
					//remove mask
					if (finger)
						Destroy(finger);
					if (mask)
						Destroy(mask);
				}
			}
	}
		public void hideFinger(bool flip = false)
		{
				if (finger != null)
				{
						finger.transform.Find("Hand").gameObject.SetActive(false);
						finger.transform.Find("Arrow").gameObject.SetActive(true);
						if (flip)
						{
							// Zero duration turns the pointer 180 degrees about z at once.
							finger.transform.DORotate(Vector3.forward * 180, 0, RotateMode.Fast);
						}
				}
		}

		private bool _marked = false;

		/// <summary>
		/// Each frame the mask follows this object through the root camera, converting world to
		/// screen and back.
		/// </summary>
		void Update()
		{
			if (mask == null) return;
			if (root == null) return;
			//set position by world position that calculated by root , not by ui component
			Camera cam = root.GetComponentInChildren<Camera>();
			if (cam == null) return;
			Vector3 _pos = cam.WorldToScreenPoint(gameObject.transform.position);
			Vector3 _ScreentoUIPos = cam.ScreenToWorldPoint(_pos);
			mask.transform.position = _ScreentoUIPos;
		}
		void Awake()
		{
			_marked = false;
		}
		void Start()
		{
			// A newly started Guider retries the pending step, which only happens while
			// GuideManager is paused.
			GuideManager.Instance.tryToContinue();
		}
		void OnDisable()
		{
	
		}

		void OnEnable()
		{
			
		}

		/// <summary>
		/// Unmarking first removes pointer and mask; onFinish of the front step then receives this
		/// object.
		/// </summary>
		public void controlTapped()
		{
		//check marked
		if (marked)
		{
			marked = false;
			
			GuideManager.Instance.finishProcessControl(this);
		}
		}
}

#endregion
