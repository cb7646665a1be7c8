/*
 * Drives the tab bar and card navigation of a card detail screen. Card-change events refresh the
 * arrows, stars, quality sprite and star-up hint. Tab clicks are routed by the toggle's numeric
 * name through Open to the matching CardDetialController view. The last chosen toggle is
 * remembered so ToLastToggle can restore it, and Open reports the opened key through a Guide_Ended
 * event.
 */
using UnityEngine;
using System.Resources;

public class CardBasePanel : MonoBehaviour
{
    CardDetialController controller;
	
	private string [] barName = { string.Empty,"属性", "技能", "升级", "进化", "军衔", "羁绊" };
	
    UIToggle lastToggle;

    public delegate void Handler();
    /// <summary>
    /// Raised after moving to either the next or the previous card.
    /// </summary>
    public event Handler onNext;

	void Awake ()
	{
        EventMgr.Ins.RegistEvent(EvtType.Card_CardChange, OnIndexChanged);
        EventMgr.Ins.RegistEvent (EvtType.Guide_Terminate, OnResetBtn);

	}

	void OnDestroy ()
	{
        EventMgr.Ins.UnRegistEvent(EvtType.Card_CardChange, OnIndexChanged);
        EventMgr.Ins.UnRegistEvent (EvtType.Guide_Terminate, OnResetBtn);
	}

	/// <summary>
	/// When a guide is terminated, both arrow buttons get their colliders re-enabled.
	/// </summary>
	void OnResetBtn (params object [] args)
	{
        Debug.Log("box reset");
		Transform rbtn = transform.Find("btnLeft");
        rbtn.GetComponent<BoxCollider>().enabled = true;
        Transform lbtn = transform.Find("btnRight");
		lbtn.GetComponent<BoxCollider>().enabled = true;
	}

    void OnIndexChanged(params object[] param)
    {
        // The arrows are hidden at the first and last card; param[0] has to be the new HeroCard.
        transform.Find("btnLeft").gameObject.SetActive(!CardManager.Instance.isHeadCard());
        transform.Find("btnRight").gameObject.SetActive(!CardManager.Instance.isTailCard());

        HeroCard card = param[0] as HeroCard;
        transform.Find("Star").GetComponent<StarLayer>().star = card.star;
        transform.Find("color").GetComponent<UISprite>().spriteName = Util.Color2Quality(card.color);
        
        // Tab 4 opens the star view in Open, so its hint shows when the card can be starred up.
        transform.Find("tab/4/tip").gameObject.SetActive(HeroCardCultivate.canStarUp(card));

        Util.OnClick(transform.Find("TopLeft/btnBack"), (GameObject go) => {
            OnBack();
        }, false);
    }
    void Start()
    {
        // Open repeats this lookup whenever it still finds the controller null.
        controller = transform.parent.GetComponent<CardDetialController>();

        Util.OnClick(transform.Find("jiaBtn"), (GameObject go) => {
            controller.OnBrowse();
        }, false);
    }
    public void OnCardNext()
    {
        CardManager.Instance.clearTicked();
        CardManager.Instance.goNextCard();
        if(onNext!=null){
            onNext();
        }
    }
    public void OnCardPrev()
    {
        CardManager.Instance.clearTicked();
        CardManager.Instance.goPrevCard();
        if(onNext!=null){
            onNext();
        }
    }
	public void OnRank()
	{
		controller.OnRank ();
	}

    public void OnBrowse()
    {
    
    }
    public void OnBack()
    {
		HelixSingleton<SceneMgr>.Instance.Push (GScene.CardList,false,false);
    }

    public void OnStar()
    {

    }

	// Update is called once per frame
	void Update ()
	{
	
	}
  
    /// <summary>
    /// Falls back to the first tab toggle; with no toggles the index throws and the main scene is
    /// pushed instead. It then re-applies the selection and reopens that view through OnTabClick.
    /// </summary>
    public void ToLastToggle()
    {
        UIToggle[] toggles = transform.Find("tab").GetComponentsInChildren<UIToggle>();
        if (lastToggle == null)
        {
            try{
                lastToggle = toggles[0];
            }catch(System.Exception ){
                HelixSingleton<SceneMgr>.Instance.Push (GScene.Main,false,true);
            }
        }
        foreach (UIToggle toggle in toggles)
        {
            toggle.Set(lastToggle == toggle);
        }
        OnTabClick(lastToggle.gameObject);
    }
    void OnDisable()
    {
        // Leaving the panel clears ticked cards, as card switches and the level tab also do.
        CardManager.Instance.clearTicked();
    }
    void OnEnable()
    {
        // Only the first enable selects tab 1; later enables keep the previous selection.
        if (lastToggle != null)
        {
            return;
        }
        UIToggle[] toggles = transform.Find("tab").GetComponentsInChildren<UIToggle>();
        foreach (UIToggle toggle in toggles)
        {
			toggle.Set(toggle.name == "1");
        }
    }

    public void OnTabClick(GameObject go)
    {
        UIToggle toggle = go.GetComponent<UIToggle>();
        if (!toggle.value)
        {
            return;
        }
        lastToggle = toggle;
        int key = 1;
        // TryParse writes 0 when the name is not a number, so a toggle named abc opens key 0 and
        // falls to the default OnInit view.
        int.TryParse(go.name, out key);
        Open(key);
    }

    public void OnTip(){
        Util.Tip (StrUtil.GetText ("str_10454", 27));
    }

    public void Open(int key, System.Action opened = null, bool reset = false)
    {
        if (controller == null)
        {
            controller = transform.parent.GetComponent<CardDetialController>();
        }
        switch (key)
        {
            case 1:
                controller.OnInit();
                break;
            case 2:
                controller.OnSkill();
                break;
            case 3:
			CardManager.Instance.clearTicked();
                controller.OnLevel();
                break;
            case 4:
                controller.OnStar();
                break;
            case 5:
                controller.OnRank();
                break;
            case 6:
                controller.OnBonds();
                break;
            default:
                controller.OnInit();

                break;
        }
        // With reset, the toggle whose name equals the key is switched on and all others off,
        // keeping the tab bar in step with views opened from code.
        if (reset)
        {
            UIToggle[] toggles = transform.Find("tab").GetComponentsInChildren<UIToggle>();
            foreach (UIToggle toggle in toggles)
            {
                toggle.Set(toggle.name == key.ToString());
            }
        }

        if (opened != null)
        {
            opened();
        }
        Debug.Log(key+"======");
        // Fires after the view switch and the opened callback, passing the key.
        EventMgr.Ins.DoEvent (EvtType.Guide_Ended, key);
    }
}
