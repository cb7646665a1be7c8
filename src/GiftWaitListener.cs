/*
 * Polls the server after a payment until a feed notice arrives or fifteen seconds pass, then
 * reports the outcome through PayResult. Get attaches the component or reuses an existing one, and
 * OnEnable starts polling after one second and then every five seconds. A feed notice triggers a
 * VIP refresh that copies VIP fields into VIPPanel statics and reports true; the timeout reports
 * false. A Gift_Feed event removes the component without reporting.
 */
using UnityEngine;

using CommandDataObjects;

public class GiftWaitListener : MonoBehaviour {

    public delegate void BoolDelegate(bool success);
    /// <summary>
    /// Invoked without a null check on both outcomes, so callers must assign it right after Get.
    /// </summary>
    public BoolDelegate PayResult;

    private float interval = 5;
    private float waitSecond = 15f;

    public static GiftWaitListener Get(GameObject go) {
        GiftWaitListener gwl = go.GetComponent<GiftWaitListener>();
        if (gwl == null) {
            gwl = go.AddComponent<GiftWaitListener>();
        }
        return gwl;
    }

    void Awake() {
        EventMgr.Ins.RegistEvent(EvtType.Gift_Feed, StopListener);
    }

    void StopListener(params object[] param) {
        CancelInvoke("GetPay");
        // Destroying the component also runs OnDestroy, which unregisters this handler.
        Destroy(this);
    }

    void OnEnable() {
        CancelInvoke("GetPay");
        InvokeRepeating("GetPay", 1, interval);
    }
    void OnDisbale() {
        Debug.Log("disable");
        CancelInvoke("GetPay");
    }
    void OnDestroy() {
        Debug.Log("destory");
        EventMgr.Ins.UnRegistEvent(EvtType.Gift_Feed, StopListener);
        CancelInvoke("GetPay");
    }

    void GetPay() {
        StartCoroutine(ServerCommand.create(Command.PlayerAlive)
            .send<PlayerAliveResponce>((code, obj) => {
                if (code == 0) {
                    Debug.Log("GetPay");

                    // Only a notify_json containing "feed":1 counts; other replies leave polling
                    // running until the timeout.
                    if (obj.notify_json != string.Empty &&
                        obj.notify_json.Contains("\"feed\":1") ) {
                        RefreshGift();
                    }
                }
                
            })
            );
    }

    void Update() {
        waitSecond -= Time.deltaTime;
        if (waitSecond <= 0) {
            PayResult(false);
            Destroy(this);
        }
    }

    void RefreshGift() {
        Debug.Log("Refresh Gift");
        StartCoroutine(ServerCommand.create(Command.VipOpen)
            .send<VipOpenResponce>((code, obj) =>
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
            })
        );
    }
}
