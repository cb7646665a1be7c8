/*
 * Full-art browse view of the current card, refreshed on each card-change event with its name,
 * description, full skin and stars. While enabled it hides the detail controller's TitlePanel.
 * OnBaseInfo returns to the tab view through the sibling CardBasePanel's ToLastToggle.
 */
using UnityEngine;
using DG.Tweening;

public class CardBrowsePanel : MonoBehaviour
{
    void Awake()
    {
        EventMgr.Ins.RegistEvent(EvtType.Card_CardChange, OnIndexChanged);
    }
  
    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Card_CardChange, OnIndexChanged);
        UITexture tex = transform.Find("fullPic").GetComponent<UITexture>();
        if (tex != null)
        {
            Texture t = tex.mainTexture;
            if (t != null)
            {
                Resources.UnloadAsset(t);
            }
        }
    }
    void OnIndexChanged(params object[] param)
    {
        HeroCard card = param[0] as HeroCard;
        transform.Find("name").GetComponent<UILabel>().text = card.cardName;
        transform.Find("desc").GetComponent<UILabel>().text = card.cardDesc;

        Util.DoSkin(transform.Find("fullPic"), card.typeId, SkinType.Full);

        transform.Find("Star").GetComponent<StarLayer>().star = card.star;
    }

    void Start()
    {

    }

    public void OnBaseInfo()
    {
        // Restores the tab remembered by CardBasePanel and reopens its view.
        transform.parent.GetComponentInChildren<CardBasePanel>().ToLastToggle();

    }
    public void reloadWithData(HeroCard data){

    }

	void Update ()
	{
	
	}

    Transform title
    {
        get
        {
            // Searched in the scene on each access; it is null when no CardDetialController
            // exists, which the enable and disable handlers check.
            CardDetialController ccd = FindObjectOfType<CardDetialController>();
            return ccd == null ? null : ccd.transform.Find("TitlePanel");
        }
    }

    void OnEnable()
    {
        if (title != null)
        {
            title.gameObject.SetActive(false);
        }
    }
    void OnDisable()
    {
        if (title != null)
        {
            title.gameObject.SetActive(true);
        }
    }
}
