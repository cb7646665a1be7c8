/*
 * Shows the star-up screen for one hero card and sends the star-up request. Awake subscribes
 * OnIndexChanged to the Card_CardChange event and OnDestroy unsubscribes it, so every card change
 * or successful star-up rebuilds the whole panel for the card passed in. The rebuild fills in the
 * stat gains, the coin cost and the three material heads. It also binds click handlers that toggle
 * substitute items into the three slots in substituteList. The confirm button posts the request,
 * then updates PlayerData, plays effects and raises Card_CardChange again.
 */
using UnityEngine;
using System.Collections.Generic;
using CommandDataObjects;

public class CardEvolutionPanel : MonoBehaviour
{

	/// <summary>
	/// Returns eight stat gains as the difference between addStar at offset 1 and at offset 0; the
	/// order must match the Info children "1" to "8" that OnIndexChanged fills.
	/// </summary>
	List<int> calcAddedValue(HeroCard card)
	{
		var o = HeroCardCultivate.addStar(card, 0);
		var n = HeroCardCultivate.addStar(card, 1);

		var addValues = new List<int>();
		addValues.Add(n["hp"] - o["hp"]);
		addValues.Add(n["def1"] - o["def1"]);
		addValues.Add(n["anti_evade"] - o["anti_evade"]);
		addValues.Add(n["critical"] - o["critical"]);
		addValues.Add(n["atk"] - o["atk"]);
		addValues.Add(n["def2"] - o["def2"]);
		addValues.Add(n["evade"] - o["evade"]);
		addValues.Add(n["anti_critical"] - o["anti_critical"]);

		return addValues;
	}

	/// <summary>
	/// One flag per material slot: 0 means the slot needs a real copy of the card, 1 means a
	/// substitute item fills it; the array is recreated on each rebuild.
	/// </summary>
	int[] substituteList = new int[3];
	/// <summary>
	/// Counts the slots set to 1, which is how many substitute items the player has chosen and what
	/// is sent as replace_item_num.
	/// </summary>
	private int substituteListSum
    {
        get
        {
			int num = 0;
			foreach(int i in substituteList)
            {
				num += i;
			}
			return num;
        }
    }

    void OnIndexChanged(params object[] param)
    {
		// The star-up success path raises Card_CardChange with two arguments, so the particle
		// started there keeps playing; plain one-argument card changes stop it.
		if (param.Length <= 1) 
		{
			Util.StopParticle(transform);
		}

        var curCard = param[0] as HeroCard;
		if (curCard == null) return;
		var cardT = transform.Find("Card");

		Util.DoSkin(cardT.Find("pic"), curCard.typeId);
		cardT.GetComponentInChildren<StarLayer>().star = curCard.star;
		
		var info = transform.Find("Info");
		var addValues = calcAddedValue(curCard);
		// Labels are named 1 to 8 while the list starts at 0, so label i shows addValues[i - 1].
		for (int i = 1; i <= 8; i++)
			info.Find(i + "/Label").GetComponent<UILabel>().text = "+" + addValues[i - 1];

		#region  升星花费
		var sourceTs = transform.Find("SourceInfo");
		sourceTs.Find("Label").GetComponent<UILabel>().text = StrUtil.GetText("str_10017") + "：" + HeroCardCultivate.getMaxStarCount(curCard);
		sourceTs.Find("Pirce/Num").GetComponent<UILabel>().text = HeroCardCultivate.isMaxStarCount(curCard) ? string.Empty : HeroCardCultivate.getStarupCoinCost(curCard).ToString();
		#endregion

		#region  替身卡
		// Resetting here drops substitute choices made for the previous card; the click closures
		// read the field, so they see this new array.
		substituteList = new int[3];
		ResType substituteType = ResType.None;
		if (curCard.color == (int)CardColor.SR)
		{
			substituteType = ResType.SubstituteSR;
		}
        else if (curCard.color == (int)CardColor.UR)
        {
			substituteType = ResType.SubstituteUR;
		}

		// The stock row appears only for SR or higher cards when the player holds at least one
		// matching substitute item.
		Util.SetActiveSafe(sourceTs.Find("Stock"), curCard.color >= (int)CardColor.SR && Util.ResCount(substituteType) > 0);
		var icon_sr = sourceTs.Find("Stock/icon_sr");
		var icon_ur = sourceTs.Find("Stock/icon_ur");
		Util.SetActiveSafe(icon_sr, substituteType == ResType.SubstituteSR);
		Util.SetActiveSafe(icon_ur, substituteType == ResType.SubstituteUR);
		Util.Text(sourceTs.Find("Stock/Num"), Util.ResCount(substituteType));
        #endregion

        // needCount sets how many of the three heads are shown; haveCount sets how many of them
        // look owned, and heads at index haveCount or above are grayed.
        int needCount = Util.GetCardStarUpNeed(curCard.star, curCard.color);
		var haveFoodCard = PlayerData.Instance.foodCards.Find(c => c.card_key == curCard.hero.card_key);
		int haveCount = haveFoodCard == null ? 0 : haveFoodCard.Num();
		Debug.Log(curCard.hero.heroid + " : " + haveCount + " / " + needCount);

		System.Action<Transform, int, int> updateHead = (head, id, index) =>
		{
			head.gameObject.SetActive(index < needCount && !HeroCardCultivate.isMaxStarCount(curCard));
			head.Find("type").GetComponent<UISprite>().spriteName = "F" + curCard.classId;
			Util.SetActiveSafe(head.Find("type"), true);
			Util.updateAwardBox(head, new List<int>() { (int)ItemType.Card, curCard.typeId, 0 });
			Util.HeadIconMatGray(head.Find("icon"), index >= haveCount);
		};

		for (int i = 0; i < 3; i++)
		{
			var headTs = sourceTs.Find("head (" + i + ")");
			var typeTs = headTs.Find("type");
			// Copies the loop variable so each click closure keeps its own slot index.
			var index = i;

			updateHead(headTs, curCard.typeId, index);

            Util.OnClick(headTs, go =>
            {
				// Substitutes apply only to SR and higher colors, so taps on lower cards do
				// nothing.
				if (curCard.color < (int)CardColor.SR) return;

				// Turning a slot on is refused once every held substitute is already in use;
				// turning a slot off is always allowed.
				if (substituteList[index] == 0 && Util.ResCount(substituteType) <= substituteListSum)
                {
					Util.Tip(StrUtil.GetText("没有可使用的替身卡"));
					return;
                }
				// XOR with 1 flips the slot between 0 and 1.
				substituteList[index] = substituteList[index] ^ 1;
				Util.SetActiveSafe(typeTs, substituteList[index] == 0);

                if (substituteList[index] == 0)
                {
					updateHead(headTs, curCard.typeId, index);
				}
                else
                {
					Util.updateAwardBox(headTs, new List<int>() { (int)ItemType.Item, Util.ResItemID(substituteType), 0 });
				}

				// Shows the items still free, for example 2 held minus 1 chosen gives 1.
				Util.Text(sourceTs.Find("Stock/Num"), Util.ResCount(substituteType) - substituteListSum);
			});
		}

		Util.OnClick(transform.Find("BottomRight/Button"), go =>
		{
			ServerSender.Instance.StartCoroutine(
				ServerCommand.create(Command.HeroStarup, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
					.addPostValue("heroid", curCard.hero.heroid.ToString())
					.addPostValue("replace_item_num", substituteListSum)
                    .addPostValue("guideid", GuideManager.Instance.PostID())
                    .addPostValue("guidetype", GuideManager.Instance.PostID().Length == 0 ? string.Empty : GuideType.Main.Name())
					.send<HeroStarupResponce>((code, obj) =>
					{
						if (code == 0)
                        {
                            EventMgr.Ins.DoEvent(EvtType.Guide_Ended);

                            var foodCard = PlayerData.Instance.GetFoodCard(curCard.hero.card_key);
							if (foodCard != null)
							{
								// Uses curCard.star before it is replaced at the next step, so the
								// count matches the star just upgraded; with 3 needed and 1
								// substitute, 2 copies are removed.
								var needNum = Util.GetCardStarUpNeed(curCard.star, curCard.color) - substituteListSum;
								if (foodCard.Num() >= needNum)
								{
									foodCard.card_num -= needNum;
								}
							}
							curCard.star = obj.star;
							curCard.hero.ce = obj.ce;
							PlayerData.Instance.reloadCard(curCard);
							PlayerData.Instance.SetItemOne(obj.replace_item);
							// Player data is updated before this check so it stays correct even if
							// the panel has been destroyed while the request was pending.
							if (!Util.GoExist(this)) return;

							Util.PlayParticle(transform);
							Util.Tip(StrUtil.GetText("str_10018"));
							EventMgr.Ins.DoEvent(EvtType.Card_CardChange, curCard, true);
							EventAudioListener.Instance.PlayOneShot("chara_starup");

							EventMgr.Ins.DoEvent(EvtType.Achie, AchieEvent.Class1Star, curCard.baseCard.class_type);

							if (KoreaCardVoicePlayer.isSpecialCard(curCard.typeId))
							{
								KoreaCardVoicePlayer.play(curCard.typeId, "starup");
							}

                            curCard.ShowSKin();
						}
					}, GuideManager.Instance.guideing ? null : go.transform)
			);
		});

	}

	void Awake()
    {
		EventMgr.Ins.RegistEvent(EvtType.Card_CardChange, OnIndexChanged);
	}

	void OnDestroy()
    {
		EventMgr.Ins.UnRegistEvent(EvtType.Card_CardChange, OnIndexChanged);
	}

	/// <summary>
	/// Hands control back to a CardDetialController on the parent object, if there is one, by
	/// calling its OnInit.
	/// </summary>
	public void onBack()
	{
		var controller = transform.parent.GetComponent<CardDetialController>();
		if (controller != null)
		{
			controller.OnInit();
		}
	}
}
