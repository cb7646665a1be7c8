/*
 * Runs two password flows through ServerCommand coroutines. For recovery, AccountCheck stores the
 * two step panels. Step1's btn_2 looks up the account, saves its phone number and uid, subscribes
 * OnBindGet and asks the SDK to send an SMS code. Step1's btn_1 then passes the typed code to
 * OnBindCommit, which shows step2 and submits the new password with the saved uid and code.
 * OnBindGet drives the CheckTime countdown that toggles the resend buttons, and AccountCheck2
 * separately changes a known password for the logged-in player.
 */
using UnityEngine;
using System;

public class AccountBack : MonoBehaviour
{
	/// <summary>
	/// Phone number and uid from the account lookup; both must be set before a code or new password
	/// can be submitted.
	/// </summary>
	string phonenum = string.Empty;
	string uid = string.Empty;
	int phoneCodeSec = 0;

	static AccountBack instance = null;
	/// <summary>
	/// Lazily creates a host GameObject on first access; AddComponent runs Awake, which stores the
	/// same component.
	/// </summary>
	public static AccountBack Instance
	{
		get{
			if(instance==null){
				GameObject o = new GameObject("util_accountBack");
				instance = o.AddComponent<AccountBack>();
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}
	
	void Start ()
	{
		DontDestroyOnLoad (gameObject);
	}
	
	void Update ()
	{
	
	}

	/// <summary>
	/// Handles the SDK's reply to an SMS request. An empty string means the code was sent and
	/// starts a 60 second lockout; any other text is shown and leaves no lockout. A running
	/// countdown is cancelled first so only one repeat is active, and the handler unsubscribes
	/// itself so each lookup gets one reply.
	/// </summary>
	void OnBindGet(string param)
	{
		CancelInvoke ("CheckTime");
		if(param.Length==0)
		{
			Util.Tip(StrUtil.GetText("str_10270"));
			phoneCodeSec = 60;
		}
		else
		{
			Util.Tip(param);
			phoneCodeSec = 0;
		}
		InvokeRepeating("CheckTime",1f,1f);
		
		SDKListener.Instance.onSMSGet -= OnBindGet;
	}

	Transform step1 = null;
	Transform step2 = null;
	/// <summary>
	/// Runs once a second while a countdown is active. With phoneCodeSec at 60 the label shows 60,
	/// then 59 on the next tick, and so on. The tick that sees 0 clears the label, shows btn_2
	/// instead of btn_22 and stops the repeat, leaving the value at -1.
	/// </summary>
	void CheckTime()
	{
		if(step1==null)return;
		Util.Text(step1.Find("time"),phoneCodeSec>0?StrUtil.GetText("str_10306",phoneCodeSec):string.Empty);
		Util.SetActiveSafe(step1.Find("btn_2"),phoneCodeSec<=0);
		Util.SetActiveSafe(step1.Find("btn_22"),phoneCodeSec>0);
		if(phoneCodeSec<=0){CancelInvoke("CheckTime");}
		phoneCodeSec--;
	}

	void OnBindCommit(string param)
	{
		if(step1==null)return;
        if (step2 == null) return;
        Debug.Log("-------code:"+param);
		Util.SetActiveSafe(step1,false);
		Util.SetActiveSafe(step2,true);
		UIInput pwd = step2.Find("Label_1").GetComponent<UIInput>();
		UIInput pwd2 = step2.Find("Label_2").GetComponent<UIInput>();
		Util.OnClick(step2.Find("btn_1"),delegate(GameObject o) {
			if(!Util.AccountChecker(pwd.value))
			{
				Util.Tip(StrUtil.GetText("str_10128"));
				return;
			}
			if(!Util.AccountChecker(pwd2.value))
			{
				Util.Tip(StrUtil.GetText("str_10128"));
				return;
			}
			if(pwd.value!=pwd2.value)
			{
				Util.Tip(StrUtil.GetText("str_10129"));
				return;
			}
			if(string.IsNullOrEmpty(uid))return;
			StartCoroutine(ServerCommand.create(CommandDataObjects.Command.AccountChangepwd,ServerCommand.URLType.Login, ServerCommand.SendType.Get)
				.addPostValue("uid",uid)
				.addPostValue("code",param)
				.addPostValue("pwd",Util.md5(pwd.value))
				.send<CommandDataObjects.AccountChangepwdResponce>(delegate(int c,CommandDataObjects.AccountChangepwdResponce obj) {
				if(c==0){
					Util.SetActiveSafe(step1,false);
					Util.SetActiveSafe(step2,false);

					Util.Tip(StrUtil.GetText("修改成功"));
				}
			}, null));
		});
		// Zeroing the counter makes the next CheckTime tick end the countdown and stop repeating.
		phoneCodeSec = 0;
	}

	/// <summary>
	/// Fields are cleared each time the panel opens. The new password must differ from the old one
	/// and match the confirmation. Both passwords are sent as md5 hashes with the player's uid, and
	/// the panel closes on any response code.
	/// </summary>
	public void AccountCheck2(Transform t1){
		UIInput pwd1 = t1.Find("Label_1").GetComponent<UIInput>();
		UIInput pwd2 = t1.Find("Label_2").GetComponent<UIInput>();
		UIInput pwd3 = t1.Find("Label_3").GetComponent<UIInput>();
		pwd1.value = string.Empty;
		pwd2.value = string.Empty;
		pwd3.value = string.Empty;

		Util.SetActiveSafe(t1,true);  
		Util.OnClick(t1.Find("btn_1"),(GameObject o)=>{ 
			if(!Util.AccountChecker(pwd1.value)||!Util.AccountChecker(pwd2.value)||!Util.AccountChecker(pwd3.value))
			{
				Util.Tip(StrUtil.GetText("str_10128"));
				return;
			}
			if (pwd1.value == pwd2.value) {
				Util.Tip( StrUtil.GetText("新密码不能与原始密码相同"));
				return;
			}
			if(pwd3.value!=pwd2.value)
			{
				Util.Tip(StrUtil.GetText("str_10129"));
				return;
			}
				
				StartCoroutine (ServerCommand.create (CommandDataObjects.Command.AccountModifypwd, ServerCommand.URLType.Login, ServerCommand.SendType.Get)
				                .addPostValue ("uid", PlayerData.Instance.uid)
				                .addPostValue ("oldpwd", Util.md5 (pwd1.value))
				                .addPostValue ("newpwd", Util.md5 (pwd2.value))
				                .send<CommandDataObjects.AccountModifypwdResponce> (delegate(int code, CommandDataObjects.AccountModifypwdResponce obj) {
					if(code==0){
						Util.Tip(StrUtil.GetText("修改成功")); 
					}
					Util.SetActiveSafe(t1,false);
				}, null));
				
			});
		Util.OnClick(t1.Find("black"),(GameObject o)=>{ 
			Util.SetActiveSafe(t1,false);
		},false);
	}

	public void AccountCheck(Transform t1,Transform t2, Action onback)
	{
		if(t1==null||t2==null){return;}

			Util.OnClick (t1.Find ("btn_3"), delegate(GameObject o) {
				onback ();
			}, false);
			
			Util.OnClick (t2.Find ("btn_2"), delegate(GameObject o) {
				onback ();
			}, false);
		
		step1 = t1;
		step2 = t2;
		Util.SetActiveSafe(step1,true);
		Transform btn2 = step1.Find ("btn_2");
		Transform btn1 = step1.Find ("btn_1");
		UIInput labAccount = Util.GetComponetSafe<UIInput>(step1.Find ("Label_1"));
		UIInput labCode = Util.GetComponetSafe<UIInput>(step1.Find ("Label_2"));
		if(labAccount==null||labCode==null)return;
		Util.OnClick (btn1, delegate(GameObject o) {
			if(labCode.value.Length==0)return;
			if(string.IsNullOrEmpty(phonenum))return;
			OnBindCommit(labCode.value);
		},false);
		Util.OnClick (btn2, delegate(GameObject o) {
			if(!Util.AccountChecker(labAccount.value))
			{
				Util.Tip(StrUtil.GetText("str_10130"));
				return;
			}
			if(labAccount.value.Length==0)return;
				// Clears the previous lookup so a failed or unbound lookup leaves btn_1 unable to
				// submit.
				phonenum = string.Empty;
				uid = string.Empty;
				StartCoroutine(ServerCommand.create(CommandDataObjects.Command.AccountCheckaccount,ServerCommand.URLType.Login, ServerCommand.SendType.Get)
					.addPostValue("account",labAccount.value)
					.send<CommandDataObjects.AccountCheckaccountResponce>(delegate(int code,CommandDataObjects.AccountCheckaccountResponce obj) {
						if(code==0){
							if(string.IsNullOrEmpty(obj.phonenumber)){
								Util.Tip(StrUtil.GetText("输入的帐号未绑定手机号码"));
							}else{
								Util.SetActiveSafe(step1.Find("btn_2"),false);
								Util.SetActiveSafe(step1.Find("btn_22"),true);
								phonenum = obj.phonenumber;
								uid = obj.uid;
								SDKListener.Instance.onSMSGet += OnBindGet;
								SDKManager.instance.SendSMSGet(obj.phonenumber, "86");
						}
					}
				}, null));
			},false);
	}
}
