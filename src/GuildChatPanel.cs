/*
 * Drives the chat panel: it shows world or guild chat from ChatManager in a recycling wrap list,
 * sends typed text and recorded voice clips over the chat socket, and plays received clips through
 * the YunVa IM SDK. Awake wires the buttons and, when the voice switch is on, initialises and logs
 * into the SDK, enabling the voice bar only on success. Each refresh goes through
 * updateWrapConfig, which resizes the list and has the wrap call updateItem for each visible row.
 * The static isOpened flag is flipped by the chat button and cleared by playReverse, and
 * FixedUpdate uses it to decide which red tips show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SocketCommandDataObjects;
using YunvaIM;
using System.Linq;

public class GuildChatPanel : MonoBehaviour
{
	/// <summary>
	/// Found and cached on first use; while the WrapContent path is missing the getter returns null
	/// without caching, so the lookup is retried on the next access.
	/// </summary>
	MyWrapContent _wrap;
	MyWrapContent wrap
	{
		get
		{
			if(_wrap == null)
			{
				Transform ts = Util.FindSafe(transform, "Panel/Scroll View/WrapContent");
				if(ts == null)
				{
					return null;
				}
				
				_wrap = ts.GetComponent<MyWrapContent>();
			}
			return _wrap;
		}
	}
	
	/// <summary>
	/// Text field read by sendMsg; looked up lazily in the same way as wrap.
	/// </summary>
	UIInput _inputLabel;
	UIInput inputLabel
	{
		get
		{
			if(_inputLabel == null)
			{
				Transform ts = Util.FindSafe(transform, "talkBtn_2/labelBtn");
				if(ts == null)
				{
					return null;
				}
				
				_inputLabel = ts.GetComponent<UIInput>();
			}
			return _inputLabel;
		}
	}

	enum tabType
	{
		world,
		guild
	}

	/// <summary>
	/// Maps ChatMsgInfo.guild_role values 0, 1 and 2 to text keys for the role label; updateItem
	/// indexes it directly by guild_role.
	/// </summary>
	Dictionary<int,string> role = new Dictionary<int, string>{{0,"str_10102"},{1,"str_10101"},{2,"str_10100"}};
	/// <summary>
	/// The list the wrap renders follows currTab, so switching tabs only needs updateWrapConfig to
	/// re-read the count and rows.
	/// </summary>
	List<ChatMsgInfo> chatItems
	{
		get{
			if(currTab == tabType.world){
				return ChatManager.Instance.worldChatItems;
			}
			else{
				return ChatManager.Instance.guildChatItems;
			}
		}
	}
	/// <summary>
	/// The two bottom bars: talkBtn_1 holds the hold-to-talk voice button and talkBtn_2 the text
	/// input; Awake and their btn children switch between them.
	/// </summary>
	Transform _voiceChatTs;
	Transform voiceChatTs{
		get{
			if(_voiceChatTs == null){
				_voiceChatTs = Util.FindSafe(transform,"talkBtn_1");
			}
			return _voiceChatTs;
		}
	}
	Transform _textChatTs;
	Transform textChatTs{
		get{
			if(_textChatTs == null){
				_textChatTs = Util.FindSafe(transform,"talkBtn_2");
			}
			return _textChatTs;
		}
	}
	/// <summary>
	/// Looked up by scene object name and cached only once found, so these stay null outside the
	/// guild raid screens; the invite handlers check for null before use.
	/// </summary>
	GuildRaidBossPanel _raidBossPanel;
	GuildRaidBossPanel raidBossPanel{
		get{
			if(_raidBossPanel == null && GameObject.Find("GuildRaidBoss") != null){
				_raidBossPanel = GameObject.Find("GuildRaidBoss").GetComponent<GuildRaidBossPanel>();
			}
			return _raidBossPanel;
		}
	}
	GuildRaidPvpPanel _raidPvpPanel;
	GuildRaidPvpPanel raidPvpPanel{
		get{
			if(_raidPvpPanel == null && GameObject.Find("GuildRaidPVP") != null){
				_raidPvpPanel = GameObject.Find("GuildRaidPVP").GetComponent<GuildRaidPvpPanel>();
			}
			return _raidPvpPanel;
		}
	}
	/// <summary>
	/// Red-tip markers on the chat button and on the two tabs; FixedUpdate toggles them from
	/// RedTipManager flags.
	/// </summary>
	Transform _chatBtnTip;
	Transform chatBtnTip{
		get{
			if(_chatBtnTip == null){
				_chatBtnTip = Util.FindSafe(transform,"chatBtn/tip_1");
			}
			return _chatBtnTip;
		}
	}
	Transform _chatBtnRaidTip;
	Transform chatBtnRaidTip{
		get{
			if(_chatBtnRaidTip == null){
				_chatBtnRaidTip = Util.FindSafe(transform,"chatBtn/tip_2");
			}
			return _chatBtnRaidTip;
		}
	}
	Transform _tabWorldTip;
	Transform tabWorldTip{
		get{
			if(_tabWorldTip == null){
				_tabWorldTip = Util.FindSafe(transform,"Scroll View/world/tip_1");
			}
			return _tabWorldTip;
		}
	}
	Transform _tabGuildTip;
	Transform tabGuildTip{
		get{
			if(_tabGuildTip == null){
				_tabGuildTip = Util.FindSafe(transform,"Scroll View/guild/tip_1");
			}
			return _tabGuildTip;
		}
	}
	Transform _tabGuildRaidTip;
	Transform tabGuildRaidTip{
		get{
			if(_tabGuildRaidTip == null){
				_tabGuildRaidTip = Util.FindSafe(transform,"Scroll View/guild/tip_2");
			}
			return _tabGuildRaidTip;
		}
	}
	int lengthLimit{
		get{
			return ChatManager.Instance.lengthLimit;
		}
	}
	
	/// <summary>
	/// Open/close animation of the panel and its black backdrop, reversed together by playReverse.
	/// </summary>
	TweenPosition _panelPosTween;
	TweenPosition panelPosTween
	{
		get
		{
			if (_panelPosTween == null)
			{
				_panelPosTween = gameObject.GetComponent<TweenPosition>();
			}
			return _panelPosTween;
		}
	}
	TweenAlpha _blackAlphaTween;
	TweenAlpha blackAlphaTween
	{
		get
		{
			if (_blackAlphaTween == null)
			{
				_blackAlphaTween = transform.Find("black").GetComponent<TweenAlpha>();
			}
			return _blackAlphaTween;
		}
	}

	int interval;
	/// <summary>
	/// Static, so it is shared by every instance of this panel; flipped by the chat button and
	/// cleared by playReverse.
	/// </summary>
	public static bool isOpened = false;
	/// <summary>
	/// True while a recording started by pressing the talk button is still wanted; dragging clears
	/// it so the release does not send.
	/// </summary>
	bool isInRange = false;
	tabType currTab = tabType.world;
	/// <summary>
	/// Index of the row whose voice clip is playing, or -1; lets recycled rows restore the playing
	/// animation in updateItem.
	/// </summary>
	int curPlayVoiceItemID = -1;
	/// <summary>
	/// Seconds since the last text send, or -1 when idle; FixedUpdate counts it up and refreshMsgs
	/// resets it.
	/// </summary>
	float sendTime = -1;

	
	void Awake() {
		// The panel is hidden here when the chat socket is not open yet; the voice and text wiring
		// below still runs.
		ChatManager.Instance.registPanel(transform);
		if(!ChatManager.Instance.socketOpened){
			Util.SetActiveSafe(transform,false);
		}

		
		// Text mode is the default, and its switch-to-voice button stays hidden until the voice
		// SDK is ready.
		Util.SetActiveSafe(voiceChatTs,false);
		Util.SetActiveSafe(textChatTs,true);
		Util.SetActiveSafe(Util.FindSafe(textChatTs,"btn"),false);
		
		Util.OnClick(Util.FindSafe(textChatTs,"btn"),o=>{
			Util.SetActiveSafe(voiceChatTs,true);
			Util.SetActiveSafe(textChatTs,false);
		});
		Util.OnClick(Util.FindSafe(voiceChatTs,"btn"),o=>{
			Util.SetActiveSafe(voiceChatTs,false);
			Util.SetActiveSafe(textChatTs,true);
		});
		
		Transform chatBtnTs = Util.FindSafe(transform,"chatBtn");
		Util.OnClick(chatBtnTs,o=>{
			// Toggles the shared open flag and clears the chat red tips; FixedUpdate then redraws
			// the tip markers from it.
			isOpened = !isOpened;
			RedTipManager.Instance.chat = false;
			RedTipManager.Instance.chatInvite = false;
		});

		// Wires press, release and drag on the voice talk button; it is called only after the SDK
		// has been initialised and logged in.
		Action initBtnCallBack = ()=>{
			Transform talkBtnTs = Util.FindSafe(voiceChatTs,"talkBtn");

			Transform popupTalk = Util.FindSafe(transform,"popupTalkPanel_2");
			if(talkBtnTs == null && popupTalk == null)
			{
				return;
			}
			// Press starts recording into a new .amr file under persistentDataPath, named by the
			// current file time; release stops it and, if the clip is long enough, uploads it and
			// sends the file URL to the current tab's channel.
			UIEventListener.Get(talkBtnTs.gameObject).onPress = (o,isDown)=>{
				if (isDown)
				{
					isInRange = true;
					if (isInRange)
					{
						Debug.Log("录音中.....");
						Util.SetActiveSafe(popupTalk,true);
						string path = String.Format("{0}/{1}.amr",Application.persistentDataPath,DateTime.Now.ToFileTime());
						YunVaImSDK.instance.RecordStartRequest(path, 0,string.Empty);
					}
				}
				else
				{
					if (!isInRange)
					{
						return;
					}

					Debug.Log("录音结束");
					Util.SetActiveSafe(popupTalk,false);
					YunVaImSDK.instance.RecordStopRequest(data=>{
						if(string.IsNullOrEmpty(data.strfilepath)){
							return;
						}						
						string path = data.strfilepath;
						uint recordTime = data.time;
						Debug.Log("停止录音返回:" + path);
						
						// data.time is compared to 1000 in the same unit that updateItem divides
						// by 1000 to get seconds, so clips under one second are dropped.
						if (recordTime < 1000) {
							Util.Tip("录音时间过短，本次录音失败");
							return;
						}
						
						YunVaImSDK.instance.UploadFileRequest(path, string.Empty, delegate(ImUploadFileResp data1) {
							// Only a finished upload (result 0, percent at 100) is sent; the
							// message is msg_type 2 with body url@time, which updateItem splits at
							// the @.
							if (data1.result == 0 && data1.percent >= 100) {
								string fileUrl = data1.fileurl;
								Debug.Log("上传成功:" + fileUrl);
								
								Util.Tip("语音发送成功");
								if(currTab == tabType.guild){
									SocketClientCommand.create(ClientCommand.GuildChat, 0).addSendData("msg_type",2).addSendData("msg",fileUrl+"@"+recordTime).sendChatCmd();
								}
								else if(currTab == tabType.world){
									SocketClientCommand.create(ClientCommand.WorldChat, 0).addSendData("msg_type",2).addSendData("msg",fileUrl+"@"+recordTime).sendChatCmd();
								}
							}
							else {
								Debug.Log("上传失败");
							}
						});
					});
				}
			};

			// Dragging off the button cancels: clearing isInRange makes the later release return
			// early, and the recording is stopped without uploading.
			UIEventListener.Get(talkBtnTs.gameObject).onDrag = (o,delta)=>{
				Debug.Log("onDrag");
				if (!isInRange)
				{
					return;
				}

				Debug.Log("取消录音");
				isInRange = false;
				Util.SetActiveSafe(popupTalk,false);
				YunVaImSDK.instance.RecordStopRequest(data=> {
					if (!string.IsNullOrEmpty(data.strfilepath))
					{
						Debug.Log("停止录音返回:" + data.strfilepath);
					}
				});
			};
		};

		// Fills the list before the voice checks, so text chat shows even when the method returns
		// early below.
		enterSystemCallback();

		// With the voice switch off, the panel stays in text-only mode.
		if(PlayerData.Instance.Switch.switch_voicechat==0)
			return;

        // SDKinit is kept on ChatManager, so a 0 from an earlier Awake skips initialisation and
        // login and only wires the buttons again.
        if (ChatManager.Instance.SDKinit == 0)
        {
            initBtnCallBack();

            Util.SetActiveSafe(voiceChatTs, true);
            Util.SetActiveSafe(textChatTs, false);
            Util.SetActiveSafe(Util.FindSafe(textChatTs, "btn"), true);
        }
        else
        {
            // 0 means success; any other result is stored, so the next Awake tries again.
            ChatManager.Instance.SDKinit = YunVaImSDK.instance.YunVa_Init(0, 1000629, Application.persistentDataPath, false, false);
            if (ChatManager.Instance.SDKinit == 0)//SDK初始化成功
            {
                Debug.Log("初始化成功...");

                // Doubled braces are literal in String.Format; the player ID is used as both
                // nickname and uid.
                string jsonStr = @"{{""nickname"":""{0}"",""uid"":""{1}""}}";
                string json = String.Format(jsonStr, PlayerData.Instance.playerID, PlayerData.Instance.playerID);

                YunVaImSDK.instance.YunVaOnLogin(json, "1", new string[] { "0x001", "0x002" }, 0, (ImThirdLoginResp data) => {
                    //执行登录回调.
                    if (data.result == 0)
                    {
                        Debug.Log("登录成功，昵称:" + data.nickName + ",用户ID:" + data.userId);

                        initBtnCallBack();
                        Util.SetActiveSafe(voiceChatTs, true);
                        Util.SetActiveSafe(textChatTs, false);
                        Util.SetActiveSafe(Util.FindSafe(textChatTs, "btn"), true);
                    }
                    else
                    {
                        Debug.Log("登录失败，错误消息：" + data.msg);

                        Util.SetActiveSafe(voiceChatTs, false);
                        Util.SetActiveSafe(textChatTs, true);
                        Util.SetActiveSafe(Util.FindSafe(textChatTs, "btn"), false);
                    }
                });
            }
            else//SDK初始化失败
            {
                Debug.Log(@"初始化失败...");

                Util.SetActiveSafe(voiceChatTs, false);
                Util.SetActiveSafe(textChatTs, true);
                Util.SetActiveSafe(Util.FindSafe(textChatTs, "btn"), false);
            }
        }

        
	}

	/// <summary>
	/// Each enable resets to the world tab, and the guild tab shows only for players in a guild. If
	/// currTab is already world, OnTabChange returns early and the list is not rebuilt here.
	/// </summary>
	void OnEnable(){
		Util.FindSafe(transform,"Scroll View/world").GetComponent<UIToggle>().Set(true);
		Util.SetActiveSafe(Util.FindSafe(transform,"Scroll View/guild"),PlayerData.Instance.guildID > 0);
		Util.FindSafe(transform,"Scroll View/guild").GetComponent<UIToggle>().Set(false);
		Util.SetActiveSafe(Util.FindSafe(transform,"chatBtn/tip_2"),false);
		Util.SetActiveSafe(Util.FindSafe(transform,"Scroll View/guild/tip_1"),false);
		Util.SetActiveSafe(Util.FindSafe(transform,"Scroll View/guild/tip_2"),false);
		
		OnTabChange(Util.FindSafe(transform,"Scroll View/world").gameObject);
	}

	/// <summary>
	/// Runs the send timer, then syncs the red tips according to isOpened and the current tab.
	/// </summary>
	void FixedUpdate()
	{
		if (sendTime >= 0) {
			sendTime += Time.fixedDeltaTime;
			// Example: with interval 3, a send sets sendTime to 0, and after three seconds of
			// fixed steps recoverSocket is called, unless refreshMsgs reset the timer first.
			if(sendTime >= ChatManager.Instance.interval){
				ChatManager.Instance.recoverSocket();
				sendTime = -1;
			}
		}

		if (isOpened) {
			RedTipManager.Instance.chat = false;
			RedTipManager.Instance.chatInvite = false;
			Util.SetActiveSafe(chatBtnTip,false);
			Util.SetActiveSafe(chatBtnRaidTip,false);

			// While the panel is open, the tip of the tab being viewed is cleared; the other tab's
			// tip mirrors its flag, with the raid invite tip taking precedence on the guild tab.
			if(currTab == tabType.world){
				RedTipManager.Instance.worldChat = false;
				Util.SetActiveSafe(tabWorldTip,false);

				if(RedTipManager.Instance.raidInvite){
					Util.SetActiveSafe(tabGuildTip,false);
					Util.SetActiveSafe(tabGuildRaidTip,true);
				}
				else{
					Util.SetActiveSafe(tabGuildTip,RedTipManager.Instance.guildChat);
				}
			}
			else{
				RedTipManager.Instance.guildChat = false;
				RedTipManager.Instance.raidInvite = false;
				Util.SetActiveSafe(tabGuildTip,false);
				Util.SetActiveSafe(tabGuildRaidTip,false);
				Util.SetActiveSafe(tabWorldTip,RedTipManager.Instance.worldChat);
			}
		}

		// While the panel is closed, the raid invite tip replaces the plain chat tip on the chat
		// button.
		if (!isOpened) {
			if(RedTipManager.Instance.chatInvite){
				Util.SetActiveSafe(chatBtnRaidTip,true);
				Util.SetActiveSafe(chatBtnTip,false);
			}
			else{
				Util.SetActiveSafe(chatBtnRaidTip,RedTipManager.Instance.chatInvite);
				Util.SetActiveSafe(chatBtnTip,RedTipManager.Instance.chat);
			}
		}
	}

	/// <summary>
	/// Tab toggles pass their GameObject, and any name other than guild selects world. Reselecting
	/// the current tab does nothing.
	/// </summary>
	public void OnTabChange(GameObject go){
		Debug.Log("ontabchange " + go.name);
		tabType idx = tabType.world;
		if(go.name == "guild"){
			idx = tabType.guild;
		}

		if (currTab == idx) {
			return;
		}

		currTab = idx;

		wrap.ResetPosition();	
		updateWrapConfig();
	}

	public void enterSystemCallback(){
		wrap.ResetPosition();
		updateWrapConfig();
		Util.SetActiveSafe(transform.Find("Panel"),true);
	}

	public void refreshMsgs(){
		sendTime = -1;
		updateWrapConfig();
	}

	/// <summary>
	/// Resizes the wrap to the current list, binds each row to updateItem, then springs the scroll
	/// view toward the newest messages.
	/// </summary>
	public void updateWrapConfig()
	{
		if(wrap == null)
		{
			return;
		}

		wrap.ResetIndex(chatItems.Count,true);
		// updateItem treats the negated r as an index into chatItems; rows whose index falls
		// outside the list are blanked.
		wrap.onInitializeItem = (go, i, r) => {
			updateItem(go.transform, -r);
		};
		wrap.UpdateAllItem();

		// Scroll offset is 120 per message beyond five, plus 55; e.g. 8 messages give 120*3+55 =
		// 415, and five or fewer give 0.
		float val = 579;
		val = 120 * (chatItems.Count - 5);
		val = val > 0 ? val + 55 : 0;

		SpringPanel.Begin(transform.Find("Panel/Scroll View").gameObject, new Vector3(0, val, 0), 5);
	}

	/// <summary>
	/// Fills one recycled row from chatItems[itemID]. It chooses the own/other variant by player ID
	/// and the layout by msg_type: 1 is text, 2 is voice, and 3 and 4 are raid invites.
	/// </summary>
	void updateItem(Transform itemTs,int itemID)
	{
		if(itemTs == null)
		{
			return;
		}

		bool isValid = itemID >= 0 && itemID < chatItems.Count;

		// Rows are reused, so every variant is hidden before the right one is shown.
		NGUITools.SetActiveChildren(itemTs.gameObject,isValid);
		Util.SetActiveSafe(itemTs.FindChild("talk_a_text"),false);
		Util.SetActiveSafe(itemTs.FindChild("talk_b_text"),false);
		Util.SetActiveSafe(itemTs.FindChild("talk_a_talk"),false);
		Util.SetActiveSafe(itemTs.FindChild("talk_b_talk"),false);
		Util.SetActiveSafe(itemTs.FindChild("talk_b_invite"),false);
		Util.SetActiveSafe(itemTs.FindChild("tale_info"),false);
		Util.SetActiveSafe(itemTs.FindChild("talk_b_invite"),false);

		if(!isValid)
		{
			return;
		}

		ChatMsgInfo itemInf = chatItems[itemID];
		if(itemInf == null){
			return;
		}
		
		Transform ts = null;
		if(itemInf.msg_type == 1)
		{
			if(itemInf.playerid == PlayerData.Instance.playerID){
				Util.SetActiveSafe(itemTs.FindChild("talk_a_text"),true);
				ts = itemTs.FindChild("talk_a_text");
			}
			else{
				Util.SetActiveSafe(itemTs.FindChild("talk_b_text"),true);
				ts = itemTs.FindChild("talk_b_text");
			}
			// Newlines become spaces, and the cleaned text is written back to the stored message.
			itemInf.msg = itemInf.msg.Replace("\n"," ");
			ts.Find("talkLabel").GetComponent<UILabel>().text = itemInf.msg;
		}
		else if(itemInf.msg_type == 2)
		{
			if(itemInf.playerid == PlayerData.Instance.playerID){
				Util.SetActiveSafe(itemTs.FindChild("talk_a_talk"),true);
				ts = itemTs.FindChild("talk_a_talk");
			}
			else{
				Util.SetActiveSafe(itemTs.FindChild("talk_b_talk"),true);
				ts = itemTs.FindChild("talk_b_talk");
			}
			Util.SetActiveSafe(ts.Find("iconAnimation"),curPlayVoiceItemID == itemID);
			
			itemInf.msg = itemInf.msg.Replace("\n"," ");
			// The voice body is url@time; e.g. url@75000 gives 75 seconds, shown as 1‘15”.
			string[] msgInfo = itemInf.msg.Split('@');
			if(msgInfo == null || msgInfo.Count() < 2){
				return;
			}

			int voiceTime = int.Parse(msgInfo[1])/1000;
			string timeStr = voiceTime.ToString()+"”";
			if(voiceTime/60 > 0)
				timeStr = voiceTime/60 + "‘" + voiceTime%60 + "”";
			
			// Playing stops any current clip and clears the animation on every visible row before
			// marking this one; the finish callback clears it again and resets curPlayVoiceItemID.
			Util.OnClick(ts.Find("icon"),o=>{
				if(PlayerData.Instance.Switch.switch_voicechat==0)
					return;

				Debug.Log("播放录音");
				
				Transform parentTs = transform.Find("Panel/Scroll View/WrapContent");
				for(int i=0;i<parentTs.childCount;i++){
					Util.SetActiveSafe(parentTs.GetChild(i).Find("talk_a_talk/iconAnimation"),false);
					Util.SetActiveSafe(parentTs.GetChild(i).Find("talk_b_talk/iconAnimation"),false);
				}
				Util.SetActiveSafe(ts.Find("iconAnimation"),true);
				curPlayVoiceItemID = itemID;
				
				YunVaImSDK.instance.RecordStopPlayRequest();
				string path = msgInfo[0];
				Debug.Log(path);
				YunVaImSDK.instance.RecordStartPlayRequest(null, path, string.Empty,delegate(ImRecordFinishPlayResp data) {
					if (data.result == 0) {
						Debug.Log("播放完成");
					}
					else
					{
						Debug.Log("播放失败");
					}
					Util.SetActiveSafe(ts.Find("iconAnimation"),false);
					curPlayVoiceItemID = -1;
				});
			});
			
			ts.Find("label_4").GetComponent<UILabel>().text = timeStr;
		}
		else if(itemInf.msg_type == 3){
			Util.SetActiveSafe(itemTs.FindChild("talk_b_invite"),true);
			ts = itemTs.FindChild("talk_b_invite");

			// The invite body is split at underscores; value[0] is also compared to the room
			// leader's name below.
			string[] value = itemInf.msg.Split('_');
			string txt = StrUtil.GetText("str_10705",value[0],value[1]);
			Util.Text(ts.Find("label_4"),txt);
			
			// Accepting closes the panel, removes the invite and stores its body on GuildPanel.
			// Outside the guild scene it pushes that scene and stops. In the same leader's room it
			// only alerts, and in another room it asks to leave first; otherwise it opens the raid
			// boss screen.
			Util.OnClick(ts.Find("btn"),o=>{
				playReverse();

				ChatManager.Instance.removeMsg(itemInf);
				GuildPanel.gotoRaidBoss = itemInf.msg;
				
				if(HelixSingleton<SceneMgr>.Instance.current != GScene.Guild){
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Guild,false,true);
					return;
				}
				else if(raidBossPanel != null && raidBossPanel.isInRoom)
				{
					if(raidBossPanel.selectedRoomInfo != null && raidBossPanel.selectedRoomInfo.leader_name.Equals(value[0]))
					{
						Util.Alert(StrUtil.GetText("str_10707"));
						return;
					}
					
					Util.Alert(StrUtil.GetText("str_10708"),true,()=>{
						raidBossPanel.leaveRoom();
					});
					return;
				}
				else if(raidPvpPanel != null && raidPvpPanel.isInRoom){
					Util.Alert(StrUtil.GetText("str_10708"),true,()=>{
					    raidPvpPanel.leaveRoom();
						GameObject.Find("UI_Guild").GetComponent<GuildPanel>().OnGuildRaidBoss();
					});
					return;
				}

				if(raidBossPanel != null && raidBossPanel.gameObject.activeSelf){
					raidBossPanel.enterRaidBoss();
				}else{
					GameObject.Find("UI_Guild").GetComponent<GuildPanel>().OnGuildRaidBoss();
				}
			});
		}
		else if(itemInf.msg_type == 4){
			Util.SetActiveSafe(itemTs.FindChild("talk_b_invite"),true);
			ts = itemTs.FindChild("talk_b_invite");

			string[] value = itemInf.msg.Split('_');
			string txt = StrUtil.GetText("str_10706",value[0]);
			Util.Text(ts.Find("label_4"),txt);
			
			// Same flow as the boss invite, with the boss and PVP panels swapped.
			Util.OnClick(ts.Find("btn"),o=>{
				playReverse();
				
				ChatManager.Instance.removeMsg(itemInf);
				GuildPanel.gotoRaidPvp = itemInf.msg;
				
				if(HelixSingleton<SceneMgr>.Instance.current != GScene.Guild){
					HelixSingleton<SceneMgr>.Instance.Push(GScene.Guild,false,true);
					return;
				}
				else if(raidPvpPanel != null && raidPvpPanel.isInRoom)
				{
					if(raidPvpPanel.selectedRoomInfo != null && raidPvpPanel.selectedRoomInfo.leader_name.Equals(value[0]))
					{
						Util.Alert(StrUtil.GetText("str_10707"));
						return;
					}
					
					Util.Alert(StrUtil.GetText("str_10708"),true,()=>{
						raidPvpPanel.leaveRoom();
					});
					return;
				}
				else if(raidBossPanel != null && raidBossPanel.isInRoom){
					Util.Alert(StrUtil.GetText("str_10708"),true,()=>{
					    raidBossPanel.leaveRoom();
						GameObject.Find("UI_Guild").GetComponent<GuildPanel>().OnGuildRaidBossPvp();
					});
					return;
				}
				
				if(raidPvpPanel != null && raidPvpPanel.gameObject.activeSelf){
					raidPvpPanel.enterRaidBossPvp();
				}else{
					GameObject.Find("UI_Guild").GetComponent<GuildPanel>().OnGuildRaidBossPvp();
				}
			});
		}
		
		// Age is measured on server time, and the clock shown is the message time shifted back by
		// the server-minus-local offset. Ages of a day or more show days, and an hour or more show
		// hours; e.g. a message 3 hours old uses str_10232 with 3.
		TimeSpan time = TimeManager.Instance.NowDateServer - TimeManager.Timestamp2DateTime(itemInf.time);
		TimeSpan timeoff = TimeManager.Instance.NowDateServer - TimeManager.Instance.NowDateLocal;
		string timeStr1 = (TimeManager.Timestamp2DateTime(itemInf.time) - timeoff).ToShortTimeString();
		if(time.Days > 0){
			timeStr1 = StrUtil.GetText("str_10231",time.Days);
		}
		else if(time.Hours > 0){
			timeStr1 = StrUtil.GetText("str_10232",time.Hours);
		}
		ts.Find("label_1").GetComponent<UILabel>().text = itemInf.player_name;
		ts.Find("label_2").GetComponent<UILabel>().text = role[itemInf.guild_role];
		ts.Find("label_3").GetComponent<UILabel>().text = timeStr1;
		Util.DoSkin(ts.Find("face/faceFrame/icon"),itemInf.iconid);
		// The role label shows only in guild chat and only on other players' messages.
		Util.SetActiveSafe(ts.Find("label_2"),currTab == tabType.guild && itemInf.playerid != PlayerData.Instance.playerID);
	}
	
	/// <summary>
	/// Over-limit text is refused with an alert and kept in the input; empty text sends nothing.
	/// </summary>
	public void sendMsg(){
		if(inputLabel == null){
			return;
		}

		string msg = inputLabel.value;

		if(msg.Length > lengthLimit)
		{
			Util.Alert(StrUtil.GetText("str_10490"));
			return;
		}

		if(msg.Length > 0)
		{
			Debug.Log ("send info:" + msg);

			// Starts the timer that FixedUpdate uses to call recoverSocket if refreshMsgs does not
			// reset it in time.
			sendTime = 0;
			if(currTab == tabType.guild){
				SocketClientCommand.create(ClientCommand.GuildChat,0)
					.addSendData("msg_type",1)
					.addSendData("msg",msg)
					.sendChatCmd();
			}
			else if(currTab == tabType.world){
				SocketClientCommand.create(ClientCommand.WorldChat,0)
					.addSendData("msg_type",1)
					.addSendData("msg",msg)
					.sendChatCmd();
			}

			inputLabel.value = string.Empty;
		}

	}

	/// <summary>
	/// Closes the panel by reversing both tweens and clears the shared open flag.
	/// </summary>
	public void playReverse()
	{
		panelPosTween.PlayReverse();
		blackAlphaTween.PlayReverse();
		isOpened = false;
	}
}
