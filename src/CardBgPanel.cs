/*
 * Whenever a card-change event arrives, applies the story skin for that card's type to the pic
 * child; the listener lives from Awake until OnDestroy.
 */
using UnityEngine;

public class CardBgPanel : MonoBehaviour
{
	void Awake() {
        EventMgr.Ins.RegistEvent(EvtType.Card_CardChange, OnIndexChanged);
	}
    void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Card_CardChange, OnIndexChanged);
    }
    void OnIndexChanged(params object[] param)
    {
        HeroCard card = param[0] as HeroCard;
        Util.DoSkin(transform.Find("pic"), card.typeId, SkinType.Story);
    }
    void Start()
    {

    }
    void Update()
    {
        
    }
}
