/*
 * One cell of a horizontally scrolling card carousel. Every frame it reads the scroll view's x
 * offset and compares it with the cell's slot at index * 150. It then uses PackageScroll's curves
 * to scale, rotate and lift the cell, and sets draw depths from the scale so that cells nearer the
 * centre draw on top. Only the centred cell shows glow and frame effects and becomes the
 * controller's lastCenterCard, and a click opens the detail scene only near the centre. OnReload
 * fills the cell; without data the collider is off and nothing else updates.
 */
using UnityEngine;
using DG.Tweening;

public class CardCell : MonoBehaviour {

    public int index;
    public HeroCard data;
    float offx;
    UIScrollView scroll;
    PackageScroll controller;
    
    float myoffx(int id)
    {
        return id * 150.0f;
    }

    UITexture icon
    {
        get
        {
            return transform.Find("icon").GetComponent<UITexture>();
        }
    }
    Transform stars
    {
        get
        {
            return transform.Find("stars");
        }
    }
    UILabel count
    {
        get
        {
            return transform.Find("count").GetComponent<UILabel>();
        }
    }
    UISprite icon_new
    {
        get
        {
            return transform.Find("icon_new").GetComponent<UISprite>();
        }
    }
    UISprite tip
    {
        get
        {
            return transform.Find("tip").GetComponent<UISprite>();
        }
    }

    public void OnReload(int id, HeroCard card)
    {
        this.index = id;
        this.data = card;

        Util.DoSkin(transform.Find("icon"), data.typeId, SkinType.Card);

        stars.GetComponent<StarLayer>().star = data.star;

        // num is fixed at 0, so the count label is hidden and its text emptied, which also gives
        // it depth 0 in updateAnimation.
        int num = 0;
        count.gameObject.SetActive(num > 0);
        count.text = string.Empty;
    }

	void Start () {
        scroll = FindObjectOfType<UIScrollView>();
        controller = FindObjectOfType<PackageScroll>();
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (scroll != null)
        {
            offx = scroll.transform.localPosition.x;
        }
        bool guideCardPkg = true;
	    GetComponent<BoxCollider>().enabled = data != null;
        // During a guide, dragging is off and the collider stays on only when an enabled Guider is
        // attached.
        if(GuideManager.Instance.guideing){
            GetComponent<UIDragScrollView>().enabled = false;
            BoxCollider box = GetComponent<BoxCollider>();
            if(box != null){
                box.enabled = GetComponent<Guider>()!=null && GetComponent<Guider>().enabled == guideCardPkg;
            }
        }
        if (data == null)
        {
            return;
        }
	    updateAnimation();
	    transform.Find("stars").gameObject.SetActive(true);
        // Shows FrameEff and activates only the child whose name matches the card's color number.
        System.Action<bool> Visibility = (vis) => {
            Transform t = transform.Find("FrameEff");
            if( t == null )
                return;
			t.gameObject.SetActive (vis);
            if (vis)
            {
                for (int i = 0; i < t.childCount; i++)
                {
                    Transform c = t.GetChild(i);
                    bool isActive = c.name == data.color.ToString();
                    Util.SetActiveSafe(c, isActive);
                }
            }
        };

        float positive = Mathf.Abs(Mathf.Floor(offx));
        // A cell counts as centred within 60 units: index 2 has slot 300, and offx -275.4 floors
        // to -276, giving 276, which is inside 240..360.
        if (myoffx(index) - 60 <= positive && myoffx(index) + 60 >= positive)
        {
            transform.Find("Glow").gameObject.SetActive(data.color == 5);
            Visibility(HeroCardCultivate.isMaxStarCount(data));
            controller.lastCenterCard = data.typeId;
        }
        else
        {
            Visibility(false);
            transform.Find("Glow").gameObject.SetActive(false);
        }

        icon_new.gameObject.SetActive(data.IsNew());
        tip.gameObject.SetActive(HeroCardCultivate.canStarUp(data));
	}

    void updateAnimation()
    {
        float positive = Mathf.Abs(offx);
        // Slots are mirrored to negative when offx is positive: index 2 with offx -250 gives t =
        // 300 - 250 = 50.
        float colx = myoffx(offx > 0 ? index * -1 : index);
        float offset = colx - positive;
        float t = offset;
        float scale = controller.EvaluateScale(t);
        Vector3 rot = Vector3.forward * controller.EvaluateRotation((offx > 0 ? 1 : -1) * t);
        Vector3 sca = Vector3.one * scale;

        Vector3 pos = new Vector3(transform.localPosition.x, controller.EvaluatePosition(t), transform.localPosition.z);
        transform.localScale = sca;

        transform.DORotate(rot, 0, RotateMode.Fast);
        transform.localPosition = pos;
        // Scale 0.85 gives ibit 850: the icon gets 851, the badges 855 and the stars 856, and the
        // panel depth is 42 after truncating 42.5.
        int ibit = (int)(scale * 1000.0f);
        icon.depth = ibit + 1;
        count.depth = count.text.Length <= 0 ? 0 : ibit + 2;
        icon_new.depth = ibit + 5;
        tip.depth = ibit + 5;
        transform.GetComponent<UIPanel>().depth = (int)(scale*50.0f);
        UISprite[] sp = stars.GetComponentsInChildren<UISprite>();
        foreach(UISprite s in sp){
            s.depth = ibit + 6;
        }
    }

    public void OnCellClick()
    {
        float positive = Mathf.Abs(Mathf.Floor(offx));
        // This 20-unit window is narrower than the 60-unit highlight window, so only a
        // well-centred cell opens the detail scene.
        if (myoffx(index) - 20 <= positive && myoffx(index) + 20 >= positive)
        {
			CardManager.Instance.currentCard.ClearNew ();
            HelixSingleton<SceneMgr>.Instance.Push (GScene.CardDetail,false,false);
        }

    }

}
