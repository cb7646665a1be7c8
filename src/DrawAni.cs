/*
 * Presents the card draw animation. showDrawAni picks the one-card or ten-card rig by list size,
 * sets card backs by color and sets the sky by shop id. The start and over events fade background
 * music out and back in over 1.5 seconds. OnEnable rebuilds a full-screen skip collider that
 * raises Draw_AniOver.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrawAni : MonoBehaviour
{
	public GameObject draw1Ani;
	public GameObject draw10Ani;
	public GameObject card1;
	public List<GameObject> card10;

	void Awake() {
		EventMgr.Ins.RegistEvent(EvtType.Draw_AniStart, drawAniStart);
		EventMgr.Ins.RegistEvent (EvtType.Draw_AniOver, drawAniOver);
	}



	void OnDestroy() {
		EventMgr.Ins.UnRegistEvent(EvtType.Draw_AniStart, drawAniStart);
		EventMgr.Ins.UnRegistEvent (EvtType.Draw_AniOver, drawAniOver);
	}

	

	// Update is called once per frame
	void Update () {
		var audio = transform.GetComponent<AudioSource> ();
		if (audio != null) {
			// Background music drops to 0.1 while this object's own audio is playing, then returns
			// to the stored volume.
			AudioManager.Instance.setBGMVolume (!audio.isPlaying ? AudioManager.Instance.BgmVolume : 0.1f);
		}

	}

	public void showDrawAni(List<HeroCard> newCardList, int shopID = 1001) {
		var cards = newCardList;
		setSky (shopID);
		// Lists of any size other than 1 or 10 change only the sky.
		if (cards.Count == 1)
		{
			draw1Ani.SetActive(true);
			draw10Ani.SetActive(false);
			AudioManager.Instance.playSound("se/ui/draw1", gameObject);
			Util.ReplaceSpriteRenderer(card1.transform.Find("back").gameObject, Util.Color2BackPath(cards[0].color));
		}
		else if (cards.Count == 10)
		{
			draw1Ani.SetActive(false);
			draw10Ani.SetActive(true);
			AudioManager.Instance.playSound("se/ui/draw10", gameObject);
			for (int i = 0; i < 10; ++i)
			{
				Util.ReplaceSpriteRenderer(card10[i].transform.Find("back").gameObject, Util.Color2BackPath(cards[i].color));
			}
		}
	}

	private void setSky(int shopID) {
		UnityEngine.Material mat = null;
		// Shop ids other than 1001 and 1002 leave the current skybox unchanged.
		switch (shopID) {
		case 1001:
			mat = ResLoader.Load ("battle/map/Sky1") as Material;
			break;
		case 1002:
			mat = ResLoader.Load ("battle/map/Sky6") as Material;
			break;
		}
		if (mat != null) {
			transform.Find("Card1AnimWithC/Camera").GetComponent<Skybox>().material = mat;
			transform.Find("Card10AnimWithC/Camera").GetComponent<Skybox>().material = mat;
		}
	}

	public void drawAniStart(params object[] param) {
		AudioManager.Instance.fadeBGMVolume (0, 1.5f);
	}

	public void drawAniOver(params object[] param) {
		AudioManager.Instance.fadeBGMVolume(1, 1.5f);
	}

	void Start () {
	}

	void OnEnable () {
		Transform trans = transform.Find ("skip");
		if (trans != null) {
			// The old skip child is removed immediately so repeated enables never stack colliders.
			DestroyImmediate (trans.gameObject);
		}

		var skip = NGUITools.AddChild (gameObject);
		skip.name = "skip";
		var collider = skip.AddComponent<BoxCollider> ();
		collider.center = new Vector3 (-4.8f, 8.58f, 0f);
		collider.size = new Vector3 (1367, 869, 1f);
		Util.OnClick(skip.gameObject, (go) => SkipAni());

		// During the guide, the skip area becomes a guide target.
		if (GuideManager.Instance.guideing) {
			skip.AddComponent<Guider>();
		}
	}

	public void SkipAni() {  
		// Raises the same over event that the animation raises, passing true as its argument.
		EventMgr.Ins.DoEvent(EvtType.Draw_AniOver, true);
	}
}
