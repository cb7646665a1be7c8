/*
 * A Unity component that drives a card's level-up panel. Each Card_CardChange event makes it
 * rebind its buttons and fill eight material slots from the foods ticked in CardManager. It also
 * previews the level, exp and attribute gains that HeroCardCultivate.addExp gives for the ticked
 * exp. OnConfirmLevelup sends the ticked card keys in a HeroLevelup request, asking for
 * confirmation first when needed. On code 0 it writes the server's level, exp and ce into the
 * hero, lets CardManager consume the materials, and plays effects. The controller is read from the
 * parent in Start, so the slot handler that opens the card chooser depends on Start having run.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using CommandDataObjects;

public class CardLevelUp : MonoBehaviour {

	private List<FoodOne> tickedCard;
	private CardDetialController controller;
	/// <summary>
	/// Resolved once when the component is created, then reused by every limit tip.
	/// </summary>
	private string strLimitTip = StrUtil.GetText("str_10019");

	/// <summary>
	/// True once the current card's level has reached or passed its maximum; slot clicks and the
	/// auto-select button then only show the limit tip.
	/// </summary>
	private bool isMaxLevel {
		get { return HeroCardCultivate.getMaxLevel(CardManager.Instance.currentCard) <= CardManager.Instance.currentCard.level; }
	}

	void Awake() {
		EventMgr.Ins.RegistEvent(EvtType.Card_CardChange, OnIndexChanged);
	}

	void OnDestroy() {
		EventMgr.Ins.UnRegistEvent(EvtType.Card_CardChange, OnIndexChanged);
	}

	/// <summary>
	/// Runs on every card change and registers the click handlers again each time, so they use the
	/// latest ticked list held in tickedCard.
	/// </summary>
	private void OnIndexChanged(params object[] param) {
		Util.StopParticle(transform);
		HeroCard card = CardManager.Instance.currentCard;
		Util.OnClick(transform.Find("BottomRight/Button_1"), delegate(GameObject go) {
			if(isMaxLevel) {
				Util.Tip(strLimitTip);
			}
			else {
				OnAutoSelect();
			}
		});
		Util.OnClick(transform.Find("BottomRight/Button_2"), delegate(GameObject go) {
			OnConfirmLevelup(go); 
		});
		
		tickedCard = CardManager.Instance.getTickedCard();
		// Eight slots, matching the cap of eight ticked foods in CardManager. Slot i shows
		// tickedCard[i] when i is below the ticked count; otherwise it shows an empty colour-1
		// frame.
		for(int i = 0; i < 8; ++i) {
			Transform trSlot = transform.Find("cardSlot/" + i);
			trSlot.Find("icon").gameObject.SetActive(i < tickedCard.Count);
			trSlot.Find("type").gameObject.SetActive(i < tickedCard.Count);
			trSlot.Find("lv").gameObject.SetActive(i < tickedCard.Count);
			if(i >= tickedCard.Count) {
				trSlot.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Circle(1);
			}
			else {
				int idx = tickedCard[i].cardIndex;
				// cardIndex counts card types in usableCards, not copies; an index past the end
				// falls back to the colour-1 frame.
				if(idx < PlayerData.Instance.usableCards.Count) {
					SimpleCard ad = PlayerData.Instance.usableCards[tickedCard[i].cardIndex];
					Data.Card cd = Data.Card.create(int.Parse(ad.card_key));
					Util.DoSkin(trSlot.Find("icon"), ad.card_key, SkinType.Head);
					trSlot.Find("lv").GetComponent<UILabel>().text = "Lv1";
					trSlot.Find("type").GetComponent<UISprite>().spriteName = "F" + cd.class_type;
					trSlot.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Circle(cd.color_id);
				}else{
					trSlot.Find("box").GetComponent<UISprite>().spriteName = Util.Color2Circle(1);
				}
				
			}
			// The 128x128 collider is added only when none exists, so repeated card changes do not
			// stack colliders.
			if(trSlot.GetComponent<BoxCollider>() == null) {
				BoxCollider collider = trSlot.gameObject.AddComponent<BoxCollider>();
				collider.size = new Vector3(128, 128, 1);
			}
			Util.OnClick(trSlot.gameObject, delegate(GameObject go) { 
				if(isMaxLevel) {
					Util.Tip(strLimitTip);
					return;
				}
				// The slot's GameObject name is parsed as its index, so slot children must be
				// named 0 to 7. A slot past the ticked count opens the card chooser. A filled slot
				// passes its food's baseIndex to goCardTicked, which unticks it.
				int index = int.Parse(go.name);
				if(index >= tickedCard.Count) {
					controller.OnChooseCard();
					return;
				}
				FoodOne food = tickedCard[index];
				CardManager.Instance.goCardTicked(food.baseIndex);
			}, true); 
		}

		// Order TotalHp, Attack, PhysicalDefence, SpellDefence must match display children 0 to 3,
		// whose names are also keys of the addExp result.
		int[] Atr = new int[] {
			(int)System.Math.Round(card[HeroAttribute.TotalHp]),
			(int)System.Math.Round(card[HeroAttribute.Attack]),
			(int)System.Math.Round(card[HeroAttribute.PhysicalDefence]),
			(int)System.Math.Round(card[HeroAttribute.SpellDefence])
		};

		transform.Find("Pirce").GetComponent<UILabel>().text = CardManager.Instance.getTotalCost() + string.Empty;
		int exp = CardManager.Instance.getTotalExp();
		Dictionary<string, int> dict = HeroCardCultivate.addExp(card, exp);
		bool mlv = dict["level"] > card.level;

		for(int i = 0; i < 4; i++) {
			Transform trAtr = transform.Find("display").GetChild(i);
			// Example: Attack 120 now and 135 in the preview shows "+15"; zero or negative
			// changes, or no ticked exp, show nothing.
			int change = dict[trAtr.name] - Atr[i];
			trAtr.Find("num").GetComponent<UILabel>().text = (change > 0 && exp != 0) ? "+" + change : string.Empty;
		}
		int maxExp = HeroCardCultivate.getCurrentMaxExp(card);
		Transform trExp = transform.Find("EXP");
		trExp.Find("EXPnumber").GetComponent<UILabel>().text = dict["exp"] + "/" + dict["max"];
		UISlider expGreen = trExp.Find("bar/Green").GetComponent<UISlider>();
		// The bar animates over 0.2 s to the card's current exp ratio, while the label above shows
		// the previewed exp and max.
		DOTween.To(() => expGreen.value, x => expGreen.value = x, (float)card.exp / maxExp, 0.2f);

		transform.Find("lvCur").GetComponent<UILabel>().text = card.level + string.Empty;
		transform.Find("lvNext").GetComponent<UILabel>().text = dict["level"] + string.Empty;
	}
	
	
	void Start () {
		controller = transform.parent.GetComponent<CardDetialController>();
	}

	public void OnBack() {
		controller.OnInit();
	}
	
	public void OnConfirmLevelup(GameObject go) {
		string eatheroids = string.Empty;
		List<FoodOne> card = CardManager.Instance.getTickedCard();
		bool hasRcard = false;
		bool needreconfirm = false;
		// Builds one key per ticked copy, so duplicates repeat, e.g. 101,101,205. hasRcard is set
		// if any food has color_id 3 or more and card_type 1.
		card.ForEach(delegate(FoodOne one) {
			int type = one.cardKey;
			eatheroids += type + ",";
			//单卡信息
			Data.Card tobeCard = Data.Card.create(type);
			if(tobeCard != null && !hasRcard && tobeCard.color_id >= 3 && tobeCard.card_type == 1) {
				hasRcard = true;
			}
		});
		// Drops the trailing comma; an empty string means nothing is ticked, and no request is
		// sent.
		eatheroids = eatheroids.Length <= 0 ? string.Empty : eatheroids.Substring(0, eatheroids.Length - 1);
		if(eatheroids.Length == 0) {
			return;
		}
		// While a guide is running the confirmation dialog is skipped.
		if(GuideManager.Instance.softGuideing || GuideManager.Instance.guideing) {
			hasRcard = false;
		}
		System.Action dolevelup = () => {
			HeroCard currentCard = CardManager.Instance.currentCard;
			ServerSender.Instance.StartCoroutine(ServerCommand.create(CommandDataObjects.Command.HeroLevelup, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                     .addPostValue("heroid", currentCard.hero.heroid.ToString())
                     .addPostValue("card_keys", eatheroids)
					.addPostValue("guideid", GuideManager.Instance.PostID())
					.addPostValue("guidetype", GuideManager.Instance.PostID().Length != 0 ? StringEnum.Name(GuideType.Main) : string.Empty)
					.send((int code, HeroLevelupResponce obj) => {
                if(code == 0) {
				// Attributes and the addExp preview are taken before confirmLevelup clears the
				// ticks; after that, getTotalExp would return 0.
				HeroCard data = PlayerData.Instance.originCards.Find(o => o.typeId.ToString() == obj.card_key);
				int[] Atr = new int[] {
					(int)System.Math.Round(data[HeroAttribute.TotalHp]),
					(int)System.Math.Round(data[HeroAttribute.Attack]),
					(int)System.Math.Round(data[HeroAttribute.PhysicalDefence]),
					(int)System.Math.Round(data[HeroAttribute.SpellDefence])
				};
				int texp = CardManager.Instance.getTotalExp();
				Dictionary<string, int> dict = HeroCardCultivate.addExp(data, texp);
				// The level-up tip shows only when the server level is higher than the local one.
				if(data.hero.lv < obj.lv) {
						Util.Tip(StrUtil.GetText("str_10020"));
					}
					data.hero.lv = obj.lv;
                    data.hero.exp=obj.exp;
                    data.hero.ce=obj.ce;
                    // confirmLevelup removes the eaten copies, resets the food list and raises
                    // Card_CardChange, so OnIndexChanged redraws the panel with no ticks.
                    PlayerData.Instance.reloadCard(data);
                    CardManager.Instance.confirmLevelup();
				EventMgr.Ins.DoEvent(EvtType.Guide_Ended);
				EventAudioListener.Instance.PlayOneShot("chara_lvup");

                    obj.skills.ForEach(one => {
                        Util.addToHero(one, data);
                    });

				// The panel may have been destroyed while the request was pending; the data
				// updates above still run, only the effects below are skipped.
				if(!Util.GoExist(this)) return;
				for(int i = 0; i < 4; i++) {
					Transform trAtr = transform.Find("display").GetChild(i);
					int change = dict[trAtr.name] - Atr[i];
					// Shows the raw difference with no plus sign, including zero.
					LabelFx.Instance.DoFx(trAtr.Find("num"), change + string.Empty, LabelFx.FxType.Tip);
				}
				Util.PlayParticle(transform);

				if(KoreaCardVoicePlayer.isSpecialCard(currentCard.typeId)) {
					KoreaCardVoicePlayer.play(currentCard.typeId, "levelup");
				}
                }
            }, !GuideManager.Instance.guideing ? go.transform : null));
        };
		// Cards flagged above need the str_10496 confirmation before the request is sent.
		if(hasRcard) {
			Util.Alert(StrUtil.GetText("str_10496"), true, () => {
				dolevelup();
			});
		}
		else dolevelup();
	}
	
	public void OnSlotClick(GameObject sender) {
	}

	public void OnAutoSelect() {
		CardManager.Instance.goSelectPageAll();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
