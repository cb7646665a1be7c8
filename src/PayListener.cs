/*
 * Polls the game server for a payment notice while attached to a GameObject, and reports the
 * outcome through PayResult. Every interval seconds GetPay requests PlayerAlive, and a notice
 * containing "feed":1 triggers RefreshVIP. RefreshVIP copies the VIP data into VIPPanel's static
 * fields, reports true and removes the component. If waitSecond runs out first, it reports false
 * instead, while a VIP_Feed event removes it without reporting.
 */
using UnityEngine;
using CommandDataObjects;

public class PayListener : MonoBehaviour
{
	public delegate void BoolDelegate(bool success);
	public BoolDelegate PayResult;

	float interval = 5.0f;
	float waitSecond = 15.0f;

	/// <summary>
	/// Reuses the listener already on the object, so repeated calls don't stack pollers.
	/// </summary>
	public static PayListener Get(GameObject go)
	{
		PayListener listener = go.GetComponent<PayListener>();
		if (listener == null)
		{
			listener = go.AddComponent<PayListener>();
		}
		return listener;
	}
	void Awake()
	{
		EventMgr.Ins.RegistEvent(EvtType.VIP_Feed, StopListener);
	}
	void StopListener(params object[] param)
	{
		this.CancelInvoke("GetPay");
		Destroy(this);
	}
    void OnEnable()
    {
		this.CancelInvoke("GetPay");
		// The first poll comes one second after enabling, then every interval seconds; the cancel
		// above keeps re-enabling from doubling the schedule.
		this.InvokeRepeating("GetPay", 1.0f, interval);

	}
	void OnDisable()
	{
		Debug.Log("disable");
		this.CancelInvoke("GetPay");
	}
	void OnDestroy()
	{
		Debug.Log("destory");
		EventMgr.Ins.UnRegistEvent(EvtType.VIP_Feed, StopListener);
		this.CancelInvoke("GetPay");
	}
	void GetPay()
	{
		StartCoroutine(ServerCommand.create(CommandDataObjects.Command.PlayerAlive, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<PlayerAliveResponce>(
			(code, obj) =>
			{
				if (code == 0)
				{
					Debug.Log("GetPay");
					if (obj.notify_json != string.Empty && obj.notify_json.Contains("\"feed\":1"))
					{
						Debug.Log("refresh vip : " + obj.notify_json);
						RefreshVIP();
					}
				}
			}, null));
	}

	void Update()
	{
		// Counts down only while enabled, since Unity skips Update on disabled components.
		waitSecond -= Time.deltaTime;
		if (waitSecond <= 0f)
		{
			PayResult(false);
			Destroy(this);
		}
	}

	void RefreshVIP()
	{
		Debug.Log("Refresh VIP");
		StartCoroutine(ServerCommand.create(CommandDataObjects.Command.VipOpen, ServerCommand.URLType.Game, ServerCommand.SendType.Get).send<VipOpenResponce>(
			(code, obj) =>
			{
				if (code == 0)
				{
					VIPPanel.vipLevel = obj.vip;
					VIPPanel.vipExp = obj.viptotalexp;
					VIPPanel.vipPurchaseId = obj.monthcard_purchaseid;
					VIPPanel.vipLeft = obj.monthcard_leftday;
					VIPPanel.feedListStr = obj.feed_list;
					PayResult(true);
					Destroy(this);
				}
			}, null));
	}
}
