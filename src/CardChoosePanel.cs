/*
 * Shows the cards that can be fed as material in a two-column scrolling list, with a class filter,
 * tick marks, a picked count out of 8 and a total cost. A Card_MaterialPageChange event supplies
 * the card list. The panel resolves that list into HeroCard data, wires the filter buttons and
 * calls updateFilter, which rebuilds the wrap list. The filter state lives in CardManager.foodTag
 * and the ticks are stored in CardManager by index, so the labels are re-read from CardManager
 * after each tap.
 */
using System.Collections.Generic;
using UnityEngine;
using CommandDataObjects;

using U3D = UnityEngine;

public class CardChoosePanel : MonoBehaviour {
	public List<GameObject> chooseList;

	private CardDetialController controller=null;
	/// <summary>
	/// Creates the list prefab under library, named items, whenever it is missing, so the list can
	/// be rebuilt just by destroying that child; scroll below does the same.
	/// </summary>
	private MyWrapContent wrap{
		get
		{
			if(transform.Find("library/items")==null)
			{
                var library = ResLoader.Load("UI/CardDetail/ChooseCard_library") as GameObject;
				var go = NGUITools.AddChild(transform.Find("library").gameObject, library);
				go.name = "items";
			}
			return transform.Find("library/items/Scroll View/WrapContent").GetComponent<MyWrapContent>();
		}
	}

	private UIScrollView scroll{
		get
		{
			if(transform.Find("library/items")==null)
			{
                var library = ResLoader.Load("UI/CardDetail/ChooseCard_library") as GameObject;
				var go = NGUITools.AddChild(transform.Find("library").gameObject, library);
				go.name = "items";
			}
			return transform.Find("library/items/Scroll View").GetComponent<UIScrollView>();
		}
	}

	/// <summary>
	/// Filter header labels keyed by class tag; 0 is the label with no filter, and a tag absent
	/// here leaves the label empty.
	/// </summary>
	private Dictionary<int, string> className = new Dictionary<int, string>()
	{
		{1, StrUtil.GetText("战士")},
		{2, StrUtil.GetText("弓手")},
		{4, StrUtil.GetText("法师")},
		{5, StrUtil.GetText("骑士")},
		{6, StrUtil.GetText("牧师")},
        {9, StrUtil.GetText("经验卡")},
		{0, StrUtil.GetText("点击筛选")}
	};

	private List<HeroCard> _data;

	/// <summary>
	/// Paired with the unregister in OnDestroy so the event stops reaching this panel once it is
	/// gone.
	/// </summary>
	private void Awake(){
		EventMgr.Ins.RegistEvent (EvtType.Card_MaterialPageChange, OnPageChanged);
	}


	private  void OnDestroy(){
		EventMgr.Ins.UnRegistEvent (EvtType.Card_MaterialPageChange, OnPageChanged);
	}


	private void OnPageChanged(params object[] param){
		List<SimpleCard> data = param [0] as List<SimpleCard>;

		// Cards whose key does not resolve through DataLoader are dropped, so _data can be shorter
		// than the incoming list.
		_data = new List<HeroCard> ();
		data.ForEach((SimpleCard o) => {
			HeroCard data1 = DataLoader.Instance.getCard (int.Parse(o.card_key));

			if (data1 != null)
				_data.Add (data1);
		});
		CardManager.Instance.foodTag = 0;

		// Filter buttons are the colliders under the popup, each named by its class tag; only the
		// one matching the current tag shows its select mark.
		var boxs = transform.Find("Screen/popup/Panel").GetComponentsInChildren<BoxCollider>();
		for(int i = 0;i < boxs.Length; i++)
		{
			var one = boxs[i];
			Util.SetActiveSafe(one.transform.Find("select"), one.transform.name == CardManager.Instance.foodTag.ToString());
			Util.OnClick(one.transform, (go) => {
				foreach(var bc in boxs)
				{
					Util.SetActiveSafe(bc.transform.Find("select"), false);
				}
				int tag = 0;
				int proTag = CardManager.Instance.foodTag;
				// A name that does not parse gives tag 0, and tapping the active filter again
				// clears it. Example: foodTag 4, tap 4 gives 0; tap 2 gives 2.
				int.TryParse(go.name, out tag);
				CardManager.Instance.foodTag = proTag == tag ? 0 : tag;
				Util.SetActiveSafe(go.transform.Find("select"), (CardManager.Instance.foodTag != 0));
				// DestroyImmediate is used because Destroy is deferred to the end of the frame,
				// and the wrap and scroll getters in updateFilter would still find the old items
				// and skip rebuilding.
				DestroyImmediate(transform.Find("library/items").gameObject);
				updateFilter();

			}, false);
		}

		updateFilter();
		transform.Find("PickNumber").GetComponent<UILabel>().text = CardManager.Instance.getTickedCount()+"/8";
		var price = transform.Find("Price/Num").GetComponent<UILabel>();
		price.text = ""+ CardManager.Instance.getTotalCost();
		Debug.Log(price);
		Debug.Log(price.text);
	}

	public void updateFilter()
	{
		var tag = CardManager.Instance.foodTag;

		Util.SetActiveSafe(transform.Find("Screen/icon"), tag != 0);
		Util.SpriteName(transform.Find("Screen/icon"), "F" + tag);
		Util.Text(transform.Find("Screen/Label"), className.ContainsKey(tag) ? className[tag] : "");

		// The row count must be set before the scroll is reset and the rows are redrawn.
		initWrapConfig();
		scroll.ResetPosition();
		wrap.SortBasedOnScrollMovement();
		wrap.UpdateAllItem();


	}
	
	private void initWrapConfig()
	{
		// Two cards per row. MaxCount 5 gives 5 / 2 = 2 by integer division, plus 0.5 is 2.5,
		// which is ceiled to 3 rows.
		wrap.ResetIndex(Mathf.CeilToInt(MaxCount / 2 + 0.5f), true);
		wrap.onInitializeItem = (go, i, r) => {
			updateLine(go.transform, -r);
		};
	}
	
	/// <summary>
	/// Counts slots, not cards: each matching HeroCard adds its FoodNum, and tag 0 counts every
	/// card.
	/// </summary>
	private int MaxCount{
		get {
			var count = 0;
			_data.ForEach(one => {
				var tag = CardManager.Instance.foodTag;
				if(tag == 0 || tag == one.baseCard.class_type)
				{
					count += one.FoodNum();
				}
			});
			Debug.Log("-----count:"+count);
			return count;
		}
	}
	/// <summary>
	/// Row lineID fills the cells named 0 and 1 with list indices lineID*2 and lineID*2+1, so row 3
	/// covers 6 and 7. CardManager maps each index to a _data position, and a position outside
	/// _data hides the cell.
	/// </summary>
	private void updateLine(Transform lineTs, int lineID)
	{
		for(int i = 0; i < 2; i++)
		{
			var index = lineID * 2 + i;
			var transIndex = CardManager.Instance.TransformIndex(index);
			var data = (transIndex >= _data.Count || transIndex < 0 ? null : _data[transIndex]);
			updateItem(lineTs.Find("" + i), data, index);
		}
	}

	private void updateItem(Transform cardTs, HeroCard cardData, int realIndex)
	{
		bool needRefresh = true;
		if (cardTs != null && cardData != null)
		{
			cardTs.gameObject.SetActive(true);
			var tag = CardManager.Instance.foodTag;
			if (tag != 0)
			{
                // Under a filter the list index is swapped for the matching FoodOne's baseIndex,
                // and that index is what the tick calls below receive.
                FoodOne foodOne = CardManager.Instance.Foods.Find(o => { return o.classIndex == realIndex && o.classType == tag; });
                if (foodOne != null)
                {
                    realIndex = foodOne.baseIndex;
                }
			}
			var cell = cardTs;
			cell.transform.Find("faceFrame/type").GetComponent<UISprite>().spriteName = "F" + (cardData.classId);//显示三角旗
            Util.DoSkin(cell.transform.Find("faceFrame/icon"), cardData.typeId,SkinType.Head,false,false);//卡牌头像根据的入库cardID；
			cell.transform.Find("faceFrame/box").GetComponent<UISprite>().spriteName = Util.Color2Circle(cardData.color);//底
			cell.transform.Find("name").GetComponent<UILabel>().text = cardData.cardName;//卡名
			cell.transform.Find("exp").GetComponent<UILabel>().text = "" + HeroCardCultivate.expProvide(cardData, CardManager.Instance.currentCard);//卡的经验值
			cell.transform.Find("faceFrame/lv").GetComponent<UILabel>().text = StrUtil.GetText("str_10468",cardData.level);

			cell.transform.Find("tick").gameObject.SetActive(CardManager.Instance.isCardTicked(realIndex) == needRefresh);

			// The handler captures the remapped realIndex, flips it in CardManager, then refreshes
			// the tick, the count out of 8 and the total cost.
			Util.OnClick(cell.gameObject, (o) => {
				CardManager.Instance.goCardTicked(realIndex);
				cell.transform.Find("tick").gameObject.SetActive(CardManager.Instance.isCardTicked(realIndex));
				transform.Find("PickNumber").GetComponent<UILabel>().text = CardManager.Instance.getTickedCount()+"/8";
				var price = transform.Find("Price/Num").GetComponent<UILabel>();
				price.text = ""+ CardManager.Instance.getTotalCost();
			}, true);
		}

		// Cells past the end of the data are hidden so they do not keep showing their previous
		// card.
		if (cardTs != null && cardData == null)
		{
			cardTs.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unity's overloaded != makes this != null false once the component is destroyed, so the
	/// lambda added to onNext does nothing after the panel is gone.
	/// </summary>
	private void Start () {
		controller = transform.parent.GetComponent<CardDetialController>();
        CardBasePanel panel = GameObject.FindObjectOfType<CardBasePanel>();
        
        if (panel!=null)
        {
            panel.onNext+=() => {
                if (this!=null)
                         OnBack();
            };
        }
	}
    
    void Update () {
    }
            
    public void OnPageCellClick (GameObject sender) {
    }

    /// <summary>
    /// Confirm and back both reload the level-up panel through the controller found in Start.
    /// </summary>
    public void OnConfirm () {
        controller.OnLevel();
    }

    public void OnAll () {
        CardManager.Instance.goSelectPageAll();
    }

    public void OnBack () {
        controller.OnLevel();
    }
}
