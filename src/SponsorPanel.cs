/*
 * Runs a sponsor screen. OnEnable asks the server for sponsor data through OpenSponsor, which
 * rebuilds the sponsor list held in PlayerData; each power's card is then drawn by powerUpdate. A
 * timer that repeats each second counts down sign cooldowns and fetches again when one runs out.
 * Clicking an unsigned card opens a popup with three sign options that call FreeSponsor; clicking
 * a signed card opens a diamond purchase popup that calls JewelSponsor. Each successful server
 * callback writes the returned values back into PlayerData or the SponsorPower objects, then calls
 * powerUpdate again so the card matches the new state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CommandDataObjects;

public class SponsorPanel : MonoBehaviour {


	#region private var

	/// <summary>
	/// Stays false until the first successful OpenSponsor callback; while it is false, OnEnable
	/// always fetches again instead of redrawing from the cached list.
	/// </summary>
	bool init;
	/// <summary>
	/// The command methods pass the decoded server response as the only argument, so handlers read
	/// it from objs[0] and cast it.
	/// </summary>
	delegate void ClientDoHandler(params object[] param);
	#endregion
	
	#region interface
	
	/// <summary>
	/// Reads and writes PlayerData.Instance.sponsors directly, so the list is shared state;
	/// OpenSponsor replaces it with a new list rather than editing it in place.
	/// </summary>
	List<SponsorPower> sponsorPowers {
		get {
			return PlayerData.Instance.sponsors; 
		}
		set {
			PlayerData.Instance.sponsors = value;
		} 
	}
	#endregion
	
	#region function
	/// <summary>
	/// InvokeRepeating starts cdGo4Main at once and repeats it every second.
	/// </summary>
	void Awake(){
		Util.OnClick(transform.Find("TopLeft/btnBack"), (go)=>{
			HelixSingleton<SceneMgr>.Instance.Pop();
		},false);
		InvokeRepeating("cdGo4Main",0,1);
	}

	/// <summary>
	/// Snapshots taken in OnDisable; the starting value -1 differs from any real level, so the
	/// first OnEnable sees a change.
	/// </summary>
	int preVip = -1;
	int preAPBuyTms = -1;

	/// <summary>
	/// Records the VIP level and AP purchase count at close, so OnEnable can tell whether they
	/// changed while the panel was hidden. Also clears the red tip.
	/// </summary>
	void OnDisable(){
		preVip = PlayerData.Instance.vip;
		preAPBuyTms = PlayerData.Instance.apBuyTms;
		RedTipManager.Instance.sponsor = false;
	}

	/// <summary>
	/// Fetches again when the VIP level or AP purchase count changed since the last disable, or
	/// when no fetch has succeeded yet; otherwise it only redraws from the cached list. Example:
	/// vip 2 at disable and 3 at enable, so it fetches.
	/// </summary>
	void OnEnable(){
		if(PlayerData.Instance.vip!=preVip || PlayerData.Instance.apBuyTms != preAPBuyTms || !init){
			// Hides every power slot first, so only the powers returned by the server become
			// visible again.
			NGUITools.SetActiveChildren(transform.Find("powers").gameObject, false);
			OpenSponsor((objs)=>{
				SponsorOpenResponce data = objs[0] as SponsorOpenResponce;
				init = true;
				foreach(SponsorPower power in sponsorPowers){
					int powerID = power.id;
					// Slots are looked up by power id. If none has that name, the slot named after
					// the power's index in the sorted list is used and renamed to the id, so later
					// lookups by id in powerUpdate and cdGo4Main find it. Example: id 101 at index
					// 0 takes slot "0" and renames it "101".
					Transform powerTs = transform.Find("powers/"+power.id);
					if(powerTs==null){
						powerTs = transform.Find("powers/"+sponsorPowers.FindIndex(p=>p.id==powerID));
						powerTs.name = powerID+"";
					}
					if(powerTs == null)
						return;
					
					powerTs.gameObject.SetActive(true);
					
					powerUpdate(power.id);
				}
				
			});
		}else if(sponsorPowers!=null ){
			foreach(SponsorPower power in sponsorPowers){
				powerUpdate(power.id);
			}
		}
	}
	
	/// <summary>
	/// Lowers signCD by one on each tick for every signed power, even while the panel is inactive.
	/// The UI is touched only when the panel is active: at zero or below it fetches again and
	/// redraws all cards, otherwise it shows the remaining time.
	/// </summary>
	void cdGo4Main(){
		if(sponsorPowers == null)
			return;
		foreach(SponsorPower power in sponsorPowers){
			if(power.isSigned){
				power.signCD--;
			
				if(gameObject.activeInHierarchy){
					
					if(power.signCD<=0){
						OpenSponsor((objs)=>{
							foreach(SponsorPower power2 in sponsorPowers){
								powerUpdate(power2.id);
							}
						});
					}else{
						Transform label = transform.Find("powers/"+power.id+"/2/Time");
						Util.Text(label, TimeManager.Second2HHMMSS(power.signCD));
					}
				}
			}
		}
	}

	/// <summary>
	/// Rewrites the purchase popup's label every frame with the current signCD, which cdGo4Main
	/// keeps lowering. It loops until the popup's close handler stops it by name.
	/// </summary>
	IEnumerator cdGo4Pop(SponsorPower power){
		while(true){
			Util.Text( transform.Find("PopupPanel_2/Label_2"), string.Format(StrUtil.GetText("str_10180"),TimeManager.Second2HHMMSS(power.signCD), StrUtil.GetText(power.baseData.name), power.buyLeftTms));
			yield return new WaitForSeconds(0);
		}
	}
	/// <summary>
	/// Redraws one card from the SponsorPower with this id, and returns early if no slot carries
	/// that id. Child "1" holds the unsigned view and child "2" the signed view. The card's click
	/// handler is set again on every call, so it uses the latest state.
	/// </summary>
	void powerUpdate(int id){
		SponsorPower sponsorPowerInfo = sponsorPowers.Find(s=>s.id==id);
		string name = sponsorPowerInfo.baseData.name;
		int resID  = sponsorPowerInfo.sponsorItem;
		string iconPath = "zanzhu/"+sponsorPowerInfo.baseData.icon_path;
		Transform parent = transform.Find("powers/"+id);
		if(parent == null)
			return;
		
		// Sets five heart sprites, named "1" to "5": red up to the level, black above it. Example:
		// lv 3 gives red hearts 1-3 and black hearts 4-5.
		System.Action<Transform> updateHearts = (heartsTs)=>{
			for(int i =1;i<6;i++){
				Transform heartTs = heartsTs.Find(""+i);
				heartTs.GetComponent<UISprite>().spriteName = i<=sponsorPowerInfo.lv? "icon_hart_red":"icon_hart_black";
			}
		};

		System.Action<Transform> updateExpBar = (expTs)=>{
			expTs.Find("Progress Bar").GetComponent<UISlider>().value = sponsorPowerInfo.expRatio;
			Util.Text(expTs.Find("num"), sponsorPowerInfo.expRatioStr);
		};
		
		// The sign counter uses static counts shared by all powers, not values of this power.
		Util.Text( transform.Find("BottomRight/numLabel") , SponsorPower.signCount +"/" + SponsorPower.maxSignCount);
		Util.DoTexture(parent.Find("title"), "language/"+sponsorPowerInfo.baseData.name_path, resetSize: true);
		Util.DoTexture(parent.Find("box/Texture"), "zanzhu/"+sponsorPowerInfo.baseData.bg_path);
		Util.Text(parent.Find("resource"), Util.ResCount((ResType)resID)+"");
		parent.Find("resource/icon").GetComponent<UISprite>().spriteName = Util.ResSpriteName((ResType)resID);
		parent.Find("1").gameObject.SetActive(!sponsorPowerInfo.isSigned);
		parent.Find("2").gameObject.SetActive(sponsorPowerInfo.isSigned);


		updateHearts(parent.Find("heartGrid"));
		if(!sponsorPowerInfo.isSigned){
			Util.Text(parent.Find("1/Label"), StrUtil.GetText(sponsorPowerInfo.baseData.desc));
			Util.DoTexture(parent.Find("1/icon"), iconPath);
			Util.OnClick(parent, (go)=>{
				
				Transform popPanelTs = transform.Find("PopupPanel_1");
				popPanelTs.gameObject.SetActive(true);
				NGUITools.SetActiveChildren(popPanelTs.gameObject,true);
				foreach(var cld in popPanelTs.GetComponentsInChildren<BoxCollider>()){
					cld.enabled = true;
				}
				Util.Text(popPanelTs.Find("Title"), StrUtil.GetText(name));
				Util.DoTexture(popPanelTs.Find("icon"), iconPath);
				
				updateExpBar(popPanelTs.Find("ExpBar"));
				
				updateHearts(popPanelTs.Find("hearts"));
				
				// lv_desc_arg_list must have an entry at the current level and, below level 5, at
				// lv+1 for the next-level text; each entry needs at least two values.
				List<int> args = sponsorPowerInfo.baseData.lv_desc_arg_list[sponsorPowerInfo.lv];
				Util.Text(popPanelTs.Find("Label_1"), StrUtil.GetText(sponsorPowerInfo.baseData.lv_cur_desc, args[0],args[1]));
				popPanelTs.Find("Label_2/Label").gameObject.SetActive(sponsorPowerInfo.lv<5);
				if(sponsorPowerInfo.lv<5){
					List<int> argsNext = sponsorPowerInfo.baseData.lv_desc_arg_list[sponsorPowerInfo.lv+1];
					Util.Text(popPanelTs.Find("Label_2"), StrUtil.GetText(sponsorPowerInfo.baseData.lv_up_desc, argsNext[0],argsNext[1]));
				}else{
					Util.Text(popPanelTs.Find("Label_2"), string.Empty);
				}

				// Items Item_1..Item_3 map to data index 0..2 in exp, cd, apply_limit and signGet.
				// The cd value is divided by 24 with integer division: cd 72 gives 3 days, cd 30
				// gives 1.
				for(int i =1;i<4;i++){
					Transform itemTs = popPanelTs.Find("Item_"+i);
					
					int dataIndex = i-1;
					int addExp =sponsorPowerInfo.baseData.exp[dataIndex];
					int addRes =(int) sponsorPowerInfo.signGet(i-1);
					int cdDay = sponsorPowerInfo.baseData.cd[dataIndex]/24;

					// Level and exp are captured when the popup opens, before signing, so the
					// result ExpBar can start from the old values.
					int preLv = sponsorPowerInfo.lv;
					int preExp = sponsorPowerInfo.exp;



					if(itemTs == null)
						return;
					Util.Text(itemTs.Find("num"), "+"+addExp);
					Util.Text(itemTs.Find("btn/Label"), cdDay+StrUtil.GetText("str_10138") );
					if(resID == 7){
						Util.updateAwardBox(itemTs.Find("item"),new List<int>(){1,410000,addRes});
					}else{
						Util.updateAwardBox(itemTs.Find("item"),new List<int>(){201,resID,addRes});
					}
				
					
					Util.OnClick(itemTs.Find("btn"), (itemGO)=>{
						Transform popPanel3Ts = transform.Find("PopupPanel_3");
						// Stored before the checks. FreeSponsor later sends signIndex+1, so the
						// server gets a 1-based option number.
						sponsorPowerInfo.signIndex = dataIndex;

						// Two checks stop the flow before the confirm alert: the shared sign cap,
						// then the player level needed for this option. Each shows a tip instead.
						if(SponsorPower.signCount>=SponsorPower.maxSignCount){
							Util.Tip(StrUtil.GetText("str_10253"));
							return;
						}

						int apply_limit = sponsorPowerInfo.baseData.apply_limit[dataIndex];
						if(PlayerData.Instance.level < apply_limit){
							Util.Tip(StrUtil.GetText("str_10001",apply_limit));
							return;
						}


						bool isOk = true ;

						string alertStr = string.Empty;
												
						// A one-day cooldown uses its own text; longer ones also pass cdDay and
						// cdDay-1.
						if(cdDay==1){
							alertStr =StrUtil.GetText("str_10296",StrUtil.GetText(name),addRes,Util.ResName((ResType)resID));
						}else{
							alertStr =StrUtil.GetText("str_10381",StrUtil.GetText(name),addRes,Util.ResName((ResType)resID),cdDay,(cdDay-1));
						}


						Util.Alert(alertStr,isOk,()=>{
							// On success the loot is added, the result popup opens with its
							// colliders enabled, extendData is replaced by the server's sponsor,
							// and the card is redrawn before the result texts are filled.
							FreeSponsor(sponsorPowerInfo.id+"",(sponsorPowerInfo.signIndex+1)+"",(objs)=>{
								SponsorFreeResponce data = objs[0] as SponsorFreeResponce;
								data.items.ForEach(it=>PlayerData.Instance.addLoot(it));

								popPanel3Ts.gameObject.SetActive(true);
								NGUITools.SetActiveChildren(popPanel3Ts.gameObject,true);
								foreach(var cld in popPanel3Ts.GetComponentsInChildren<BoxCollider>()){
									cld.enabled = true;
								}
								sponsorPowerInfo.extendData = data.sponsor;
								powerUpdate (id);

								Util.Text (popPanel3Ts.Find ("bg/Label (1)"), StrUtil.GetText (name));
								Util.Text (popPanel3Ts.Find ("num_1"), "+" + addExp);
								Util.Text (popPanel3Ts.Find ("num_2"), "+" + addRes);
								popPanel3Ts.Find ("num_2/icon").GetComponent<UISprite> ().spriteName = Util.ResSpriteName ((ResType)resID);
								Transform expTs = popPanel3Ts.Find ("ExpBar");
								expTs.GetComponent<ExpBar> ().Set (sponsorPowerInfo.baseData.required_exp, preLv, preExp, addExp, 2);

								updateHearts (popPanel3Ts.Find ("heartGrid"));
							});
						},null,"",false);
						

						// Closing the result popup also closes the option popup beneath it.
						Util.OnClick(popPanel3Ts.Find("black"), blackGo=>{
							popPanelTs.gameObject.SetActive(false);
							popPanel3Ts.gameObject.SetActive(false);
						},false);
						
					},false);
					
				}
				Util.OnClick(popPanelTs.Find("black"), blackGo=>{
					popPanelTs.gameObject.SetActive(false);
				},false);
			},false);
		}else{
			Util.Text(parent.Find("2/Reward/Label"), StrUtil.GetText("str_10303"));
			Util.Text(parent.Find("2/Reward"), StrUtil.GetText(sponsorPowerInfo.extendData.total_value+""));
			parent.Find("2/Reward/Sprite").GetComponent<UISprite>().spriteName = Util.ResSpriteName((ResType)resID);
			
			// The mark is shown only while canBuy is true.
			Util.SetActiveSafe(parent.Find("2/mark (1)"), sponsorPowerInfo.canBuy);


			int addExp =sponsorPowerInfo.baseData.exp[sponsorPowerInfo.signIndex];
			int cdTime = sponsorPowerInfo.baseData.cd[sponsorPowerInfo.signIndex];

			Util.OnClick(parent, (go)=>{


				// Returns without opening the popup when canBuy is false and the player has at
				// least buyCost diamonds. A tip is shown when buy_by_diamond is not 1, or when no
				// purchases are left.
				if(!sponsorPowerInfo.canBuy && PlayerData.Instance.diamond >= sponsorPowerInfo.buyCost){
					if(sponsorPowerInfo.baseData.buy_by_diamond != 1){
						Util.Tip("str_10391");
					}else if(sponsorPowerInfo.buyLeftTms <=0)
						Util.Tip("str_10392");
					return;
				}

				Transform popPanelTs = transform.Find("PopupPanel_2");
				popPanelTs.gameObject.SetActive(true);
				
				
				// The gain is read once when the popup opens and is shown both in the item and in
				// the result popup.
				int resWillGain = sponsorPowerInfo.sponsorGetCount;
				
				Util.Text(popPanelTs.Find("Title"), StrUtil.GetText(name));
				
				List<int> args = sponsorPowerInfo.baseData.lv_desc_arg_list[sponsorPowerInfo.lv];

				string label1Str = sponsorPowerInfo.baseData.lv_cur_desc;
			
				Util.Text(popPanelTs.Find("Label_1"),StrUtil.GetText(label1Str, args[0],args[1]));
				
				// Started by name so the close handler below can stop it by the same name.
				StartCoroutine("cdGo4Pop",sponsorPowerInfo);
				
				Util.DoTexture(popPanelTs.Find("icon"),iconPath);
				
				updateExpBar(popPanelTs.Find("ExpBar"));
				
				updateHearts(popPanelTs.Find("hearts"));
				
				
				
				
				Transform itemTs = popPanelTs.Find("Item_1");
				
				
				Util.DoTexture(itemTs.Find("item/icon"),Util.ResPicPath((ResType)resID));
				Util.Text(itemTs.Find("item/Label"),resWillGain+"");
				
				// A cost of zero or less shows a text entry instead of a number.
				Util.Text(itemTs.Find("num"),sponsorPowerInfo.buyCost<=0?StrUtil.GetText("str_10011"):sponsorPowerInfo.buyCost+"");
				
				
				Util.OnClick(itemTs.Find("btn"), (itemGO)=>{
					Transform popPanel4Ts = transform.Find("PopupPanel_4");
					
					Util.Text(popPanel4Ts.Find("bg/Label (1)"), StrUtil.GetText(name));
					// No purchases left gives a tip. Enough diamonds leads to a confirm. Otherwise
					// the player gets a prompt to open the VIP scene when VIP is enabled, or a
					// tip.
					if(sponsorPowerInfo.buyLeftTms <=0){
						Util.Tip(StrUtil.GetText("str_10166"));
					}else if(PlayerData.Instance.diamond >= sponsorPowerInfo.buyCost){
						// The price paid is kept because buyCost can change after the purchase;
						// the result popup shows the old price while the item label shows the new
						// one.
						int preBuyCost = sponsorPowerInfo.buyCost;
						
						string alertStr = string.Empty;
						// The text depends on whether the purchase costs anything; buyTms+1 is the
						// number of this purchase, counted from 1.
						if(sponsorPowerInfo.buyCost >0 ){
							alertStr = StrUtil.GetText("str_10315",sponsorPowerInfo.buyMaxTms,sponsorPowerInfo.resName, (sponsorPowerInfo.buyTms+1), sponsorPowerInfo.buyCost, resWillGain,sponsorPowerInfo.resNameExtra);
						}else{
							alertStr = StrUtil.GetText("str_10402",sponsorPowerInfo.buyMaxTms,sponsorPowerInfo.resName, (sponsorPowerInfo.buyTms+1),resWillGain,sponsorPowerInfo.resNameExtra);
						}

						Util.Alert(alertStr,true,()=> JewelSponsor(sponsorPowerInfo.id+"",(objs)=>{
							SponsorJewelResponce data = objs[0] as SponsorJewelResponce;
							// A free purchase of power 102 also fires an activity refresh event.
							if(sponsorPowerInfo.buyCost<=0 && sponsorPowerInfo.id  == 102){
								EventMgr.Ins.DoEvent(EvtType.Activity_RefreshOne,ACTIVITY_TYPE.TILI_QINGXIAO);
							}

							data.items.ForEach(i=>PlayerData.Instance.addLoot(i));


							popPanel4Ts.gameObject.SetActive(true);
							NGUITools.SetActiveChildren(popPanel4Ts.gameObject,true);
							foreach(var cld in popPanel4Ts.GetComponentsInChildren<BoxCollider>()){
								cld.enabled = true;
							}

							Util.Text(popPanel4Ts.Find("num_1"),""+preBuyCost);
							Util.Text(popPanel4Ts.Find("num_2"),"+"+resWillGain);
							Util.Text(itemTs.Find("num"),sponsorPowerInfo.buyCost+"");
							popPanel4Ts.Find("num_2/icon").GetComponent<UISprite>().spriteName = Util.ResSpriteName((ResType)resID);
							powerUpdate(sponsorPowerInfo.id);
						}));
						
					}else if(PlayerData.Instance.enableVIP){
						// Pressing OK pushes the VIP scene; the OK button's label is replaced.
						Transform t = Util.Alert(StrUtil.GetText("str_10014"),true,()=>{
							HelixSingleton<SceneMgr>.Instance.Push(GScene.VIP);
						});
						Util.Text(t.transform.Find("btns/btn_ok/Label"),StrUtil.GetText("str_10015"));
					}else
						Util.Tip(StrUtil.GetText("str_10016"));
					Util.OnClick(popPanel4Ts.Find("black"),blackGo=>{
						popPanel4Ts.gameObject.SetActive(false);
					},false);
					
				},false);
				
				
				Util.OnClick(popPanelTs.Find("black"), blackGo=>{
					popPanelTs.gameObject.SetActive(false);
					StopCoroutine("cdGo4Pop");
				},false);
				
			},false);
		}
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	#endregion
	#region command

	/// <summary>
	/// Sends a GET request. When the code is 0 it rebuilds the list, schedules a local push per
	/// sponsor if that notification type is on, sorts by id ascending, copies each power's purchase
	/// count by fixed id, sets the red tip, and calls clientDo. On any other code nothing changes
	/// and clientDo is not called.
	/// </summary>
	Coroutine OpenSponsor(ClientDoHandler clientDo=null){

		return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SponsorOpen, ServerCommand.URLType.Game,ServerCommand.SendType.Get).send<CommandDataObjects.SponsorOpenResponce>((int code, CommandDataObjects.SponsorOpenResponce obj)=>{
			if(code==0){
				sponsorPowers = new List<SponsorPower>();
				foreach(Sponsor sponsor in obj.sponsors){
					
					sponsorPowers.Add(new SponsorPower(sponsor));
					if(HelixSingleton<OptionSetting>.Instance.IsPushOn((int)NotificationType.SpInvite))
						SDKManager.instance.jpush_localPush(3,sponsor.cd,StrUtil.GetText("str_10430"));
				}


				sponsorPowers.Sort((x,y)=>{ return x.id>=y.id?1:-1; }); 
				// Storing apBuyTms here lets the next OnEnable compare against the server's value.
				PlayerData.Instance.apBuyTms = obj.buy_ap_tms;
				// Ids 101 and 106 both take buy_gold_tms.
				var item = sponsorPowers.Find(sp=>sp.id==101);
				if(item!=null){ 
					item.buyTms = obj.buy_gold_tms;
				}
				item = sponsorPowers.Find(sp=>sp.id==102);
				if(item!=null){ 
					item.buyTms = obj.buy_ap_tms;
				}
				item = sponsorPowers.Find(sp=>sp.id==103);
				if(item!=null){ 
					item.buyTms = obj.buy_badge_tms;
				}
				item = sponsorPowers.Find(sp=>sp.id==104);
				if(item!=null){ 
					item.buyTms = obj.buy_sula_coin_tms;
				}
				item = sponsorPowers.Find(sp=>sp.id==105);
				if(item!=null){ 
					item.buyTms = obj.buy_sp_tms;
				}
				item = sponsorPowers.Find(sp=>sp.id==106);
				if(item!=null){ 
					item.buyTms = obj.buy_gold_tms;
				}
				// The red tip is on while signs remain under the shared cap.
				RedTipManager.Instance.sponsor = SponsorPower.signCount<SponsorPower.maxSignCount;
				if(clientDo!=null)
					clientDo(obj);
				
			}
		}));
	}

	/// <summary>
	/// Posts the power key and the 1-based option number. When the code is 0 it updates badge and
	/// sulaCoin, plays the voice clip and calls clientDo; on other codes nothing is updated.
	/// </summary>
	Coroutine FreeSponsor(string powerKey, string type, ClientDoHandler clientDo=null){
		return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SponsorFree,ServerCommand.URLType.Game,ServerCommand.SendType.Get).addPostValue("key",powerKey).addPostValue("type", type).send<CommandDataObjects.SponsorFreeResponce>((int code, CommandDataObjects.SponsorFreeResponce obj)=>{
			if(code==0){
				PlayerData.Instance.badge = obj.badge;
				PlayerData.Instance.sulaCoin = obj.sula_coin;
				EventAudioListener.Instance.PlayOneShotWithPath("se/voice/jp/story/shisyaku_005");
				if(clientDo!=null)
					clientDo(obj);
			}
		}));
	}

	/// <summary>
	/// Posts only the power key. When the code is 0 it updates apBuyTms for key "102" only, sets
	/// badge and sulaCoin, and copies purchase counts with the same id mapping as OpenSponsor
	/// before calling clientDo.
	/// </summary>
	Coroutine JewelSponsor(string powerKey, ClientDoHandler clientDo=null){
		
		return StartCoroutine(ServerCommand.create(CommandDataObjects.Command.SponsorJewel,ServerCommand.URLType.Game,ServerCommand.SendType.Get).addPostValue("key",powerKey).send<CommandDataObjects.SponsorJewelResponce>((int code, CommandDataObjects.SponsorJewelResponce obj)=>{
			if(code==0){


				if(powerKey == "102"){
					PlayerData.Instance.apBuyTms = obj.buy_ap_tms;
				}
				PlayerData.Instance.badge = obj.badge;
				PlayerData.Instance.sulaCoin = obj.sula_coin;
				

				var item = sponsorPowers.Find(sp=>sp.id==101);
				if(item!=null){ 
					item.buyTms = obj.buy_gold_tms;
				}
				item = sponsorPowers.Find(sp=>sp.id==102);
				if(item!=null){ 
					item.buyTms = obj.buy_ap_tms;
				}
				item = sponsorPowers.Find(sp=>sp.id==103);
				if(item!=null){ 
					item.buyTms = obj.buy_badge_tms;
				}
				item = sponsorPowers.Find(sp=>sp.id==104);
				if(item!=null){ 
					item.buyTms = obj.buy_sula_coin_tms;
				}
				item = sponsorPowers.Find(sp=>sp.id==105);
				if(item!=null){ 
					item.buyTms = obj.buy_sp_tms;
				}
				item = sponsorPowers.Find(sp=>sp.id==106);
				if(item!=null){ 
					item.buyTms = obj.buy_gold_tms;
				}

				EventAudioListener.Instance.PlayOneShotWithPath("se/voice/jp/story/shisyaku_005");
				if(clientDo!=null)
					clientDo(obj);
			}
		}));
	}
	#endregion
}
