/*
 * Keeps a per-player list of pay results as JSON in PlayerPrefs, under google_purchase_ plus the
 * player ID, so they can be reported to the game server again. SavePurchase appends one,
 * CheckMissPurchase sends each stored entry with the VipGooglefeed command, and ConsumePurchase
 * drops entries by purchase token once a reply arrives.
 */
using System.Collections.Generic;
using CommandDataObjects;
using Newtonsoft.Json;
using UnityEngine;
using System;

public class GooglePaymentManager
{
    public static void SavePurchase(SDKPayResultInfo payResult)
    {
        string purchaseSource = PlayerPrefs.GetString("google_purchase_"+ PlayerData.Instance.playerID, string.Empty);
        List<SDKPayResultInfo> purchases = new List<SDKPayResultInfo>();
        // A parse failure is only logged and nothing is written, so the new result is not stored.
        try
        {
            if (!string.IsNullOrEmpty(purchaseSource))
            {
                purchases = JsonConvert.DeserializeObject<List<SDKPayResultInfo>>(purchaseSource);
            }
            purchases.Add(payResult);
            PlayerPrefs.SetString("google_purchase_" + PlayerData.Instance.playerID, JsonConvert.SerializeObject(purchases));
            
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

    }
    public static void ConsumePurchase(SDKPayResultInfo payResult)
    {
        string purchaseSource = PlayerPrefs.GetString("google_purchase_"+PlayerData.Instance.playerID, string.Empty);
        if (string.IsNullOrEmpty(purchaseSource))
        {
            return;
        }
        try
        {
            List<SDKPayResultInfo> purchases = JsonConvert.DeserializeObject<List<SDKPayResultInfo>>(purchaseSource);
            // Removes every stored entry with this token, duplicates included.
            purchases.RemoveAll(p => p.purchaseToken == payResult.purchaseToken);
            PlayerPrefs.SetString("google_purchase_" + PlayerData.Instance.playerID, JsonConvert.SerializeObject(purchases));
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

    }
    public static void CheckMissPurchase()
    {
        string purchaseSource = PlayerPrefs.GetString("google_purchase_"+PlayerData.Instance.playerID, string.Empty);
        if (string.IsNullOrEmpty(purchaseSource))
        {
            return;
        }

        List<SDKPayResultInfo> purchases = new List<SDKPayResultInfo>();
        // If the stored text cannot be parsed, the list stays empty and nothing is sent.
        try
        {
            purchases = JsonConvert.DeserializeObject<List<SDKPayResultInfo>>(purchaseSource);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

        foreach (SDKPayResultInfo p in purchases)
        {
            ServerSender.Instance.StartCoroutine(ServerCommand.create(Command.VipGooglefeed, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
                .addPostValue("purchase_token", p.purchaseToken)
                .addPostValue("product_id", p.productId)
                .send<VipGooglefeedResponce>((code, obj) =>
                {
                    if (code == 0)
                    {
                        Debug.Log("VipGooglefeed");
                    }
                    // Runs for any reply code, so the entry is dropped even when the code is not
                    // 0; each call rereads the store, so several replies do not overwrite one
                    // another.
                    ConsumePurchase(p);
                }, null));
        }
    }
}
