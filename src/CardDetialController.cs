/*
 * Hosts the card-detail screen. Each OnX method destroys the current panels, instantiates the
 * named prefab from UI/CardDetail under this object, then has CardManager advance. Most of them
 * call goNextCard; the card chooser calls goNextPage. Panels are tracked in the panels list, which
 * is all removePanels destroys. Other code reaches the controller through Instance, which pushes
 * the scene when no controller exists yet.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;


public class CardDetialController : MonoBehaviour {
    private static CardDetialController instance;
	public List<GameObject> panels;
	private HeroCard currentData;
	private List<HeroCard> tickedCard;
	private int currentIndex;
	public float[] maxLimit = new float[]{16000, 14000, 14000, 14000, 1600, 1600, 300, 300};
    public static CardDetialController Instance
    {
        get
        {
            // With nothing cached, the CardDetail scene is pushed and then searched for a
            // controller; if none is found, instance stays null and the next access pushes again.
            if (instance == null)
            {
                HelixSingleton<SceneMgr>.Instance.Push(GScene.CardDetail , false,false);

                instance = GameObject.FindObjectOfType<CardDetialController>();
            }
            return instance;
        }
    }

    public void Goto(int tag, Action cbk = null)
    {
        StartCoroutine(_goto(tag, cbk));
    }

    /// <summary>
    /// Waiting zero seconds still delays the tab switch by at least a frame. If no CardBasePanel
    /// exists, nothing opens and cbk is not passed anywhere.
    /// </summary>
    IEnumerator _goto(int tag, Action cbk)
    {
        yield return new WaitForSeconds(0f);
        Debug.Log(tag);
        CardBasePanel toggle = GameObject.FindObjectOfType<CardBasePanel>();
        if(toggle!=null)
		toggle.Open(tag, cbk, true);
    }

    void OnEnable()
    {
		CardManager.Instance.goNextCard (true);
    }

    // Use this for initialization
    void Start () {
        OnInit();
	}

	void OnDestroy()
	{
		EventMgr.Ins.UnRegistEvent (EvtType.Card_CardChange);
	}
    
	/// <summary>
	/// Returns null and records nothing when the prefab does not load. Otherwise the copy is placed
	/// at BgPanel's local position with unit scale and added to panels, so a later removePanels
	/// destroys it.
	/// </summary>
	public GameObject LoadPanel (string name) {
		GameObject origin = ResLoader.Load("UI/CardDetail/" + name) as GameObject;
		if (null != origin) {
			GameObject go = (GameObject)GameObject.Instantiate(origin, Vector3.zero, Quaternion.identity);
			go.transform.SetParent(transform);
			go.transform.localPosition = transform.Find("BgPanel").localPosition;
			go.transform.localScale = Vector3.one;
			go.name = name;
			panels.Add(go);
			return go;
		}
		return null;
	}

	public void removePanels(){
		foreach(var one in panels){
			Destroy(one);
		}
		// Destroy is deferred to the end of the frame, so the old panels still exist briefly while
		// the list is already empty.
		panels.Clear();
	}

	public void OnInit(){
		removePanels();
		LoadPanel("InfoPanel");
		CardManager.Instance.goNextCard (true);
	}
	public void OnStar(){
		removePanels();
        LoadPanel("EvolutionPanel");
		CardManager.Instance.goNextCard (true);
	}
	public void OnSkill(){
		removePanels();
		LoadPanel("SkillPanel");
		CardManager.Instance.goNextCard (true);
	}
	public void OnBrowse(){
		removePanels();
		LoadPanel("BrowsePanel");
		CardManager.Instance.goNextCard (true);
	}

	public void OnRank(){
		removePanels();
		LoadPanel("RankUpPanel");
		CardManager.Instance.goNextCard (true);
	}

	public void OnLevel(){
		removePanels();
        LoadPanel("LevelUpPanel");
		CardManager.Instance.goNextCard (true);
	}

	public void OnBonds()
	{
		removePanels();
        LoadPanel("BondsPanel");
		CardManager.Instance.goNextCard (true);
	}
	public void OnChooseCard()
    {
        removePanels();
		LoadPanel("ChooseCardPanel");
		CardManager.Instance.goNextPage (true);
	}

	/// <summary>
	/// Equipment views stack two panels, the info panel plus the chooser or level-up panel, and
	/// both are removed together next time.
	/// </summary>
	public void OnEquip(){
		removePanels();
		LoadPanel("InfoPanel");
		LoadPanel("ChooseEquipment");
		CardManager.Instance.goNextCard (true);
	}

    public void OnEquipLvUp() {
        removePanels();
        LoadPanel("InfoPanel");
        LoadPanel("EquipLevelUP");
        CardManager.Instance.goNextCard(true);
    }

    public void OnPageCellClick(BaseEventData data){
	}
		
}
