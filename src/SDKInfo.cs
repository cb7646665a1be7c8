/*
 * Data carriers for calls into the native SDK, each turned into JSON by the shared ToJson. Most
 * fields default to empty text or "0", so unset values still serialize as strings. The achievement
 * record maps its type to an id string and tracks posted types in one static list shared by every
 * instance.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SDKInfo
{

    /// <summary>
    /// Serializes the runtime type, so a subclass's public fields and public instance properties
    /// are included. Static members such as shareImgDirPath and achievementsPosted are not.
    /// </summary>
    public string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }

}


/// <summary>
/// 调用Android接口回调使用
/// </summary>
public class SDKCallbackInfo<T> : SDKInfo
{
    public SDKCallbackCode errcode;
    public T result;
};



/// <summary>
/// Apple 向sdkopt传值
/// </summary>
public class SDKAppleIAPinfo : SDKInfo
{
    public int tryCount;
    public string playerid = "0";
    public string purchaseId = "0";
    public string productId = "0";
    public string receipt = string.Empty;
}

/// <summary>
/// Android Login 回调信息
/// </summary>
public class SDKLoginInfo : SDKInfo
{
    public string uid = string.Empty;
    public string token = string.Empty;
    public string channelid = string.Empty;
    public string gameid = string.Empty;
    public string ext = string.Empty;
    public string sid = string.Empty;
    public string uname = string.Empty;
    public string guest = "0";
}

/// <summary>
/// Android 支付传参
/// </summary>
public class SDKPayInfo : SDKInfo
{
    public string purchaseId = string.Empty;
    public string OrderId = string.Empty; // 透传自定义参数
    public string productId = string.Empty;
    public string productName = string.Empty;
    public string productDesc = string.Empty;
    public string price = string.Empty;
    public string coinNum = string.Empty;
    public string buyNum = string.Empty; // 透传，购买数量，比如 1 个 6 元或 6 个 1 元，这里是后者。
    public string currency = string.Empty;
    public string rate = string.Empty;
    public string extension = string.Empty;
    public string webextension = string.Empty;
    public string server = string.Empty;
    public string roleID = string.Empty;
    public string rolelevel = "0";


    public string playerid = "0";
}

/// <summary>
/// 支付回调信息
/// </summary>
public class SDKPayResultInfo : SDKInfo
{
    public string productId = string.Empty;
    public string purchaseToken = string.Empty;
}

/// <summary>
/// RoleInfo 传值
/// </summary>
public class SDKRoleInfo : SDKInfo
{
    public RoleSendType sendtype;
    public int playerid;
    public string rolename = "0";
    public int rolelevel;
    public int viplevel;
    public int serverid;
    public string laborunion = "未定义";
    public string servername = "0";
    public long roleCreateTime;
    public long roleLevelMTime;
    public string extension = "0";
    public string version = string.Empty;
}


/// <summary>
/// 分享配置
/// </summary>
public class SDKShareInfo : SDKInfo
{
    public string title = string.Empty;
    public string summary = string.Empty;
    public string target_url = string.Empty;
    public string image_url = string.Empty;
    public string thumbImage_url = string.Empty;
    public string appname = string.Empty;
    /// <summary>
    /// Computed on each read from the app's persistent data folder with "/ShareImg" appended;
    /// OnShare creates this folder when it does not exist.
    /// </summary>
    public static string shareImgDirPath
    {
        get { return Application.persistentDataPath + "/ShareImg"; }
    }

}

//google achievements
public class SDKAchievementInfo : SDKInfo
{
    /// <summary>
    /// Static, so the record of posted types is shared across all achievement instances and lasts
    /// until ResetPosted.
    /// </summary>
    public static List<SDKAchievementType> achievementsPosted = new List<SDKAchievementType>();
    SDKAchievementType _type;
    public string id = string.Empty;
    public int score;
    /// <summary>
    /// Because this is a public property, ToJson emits type alongside id and score, and it also
    /// emits the posted flag.
    /// </summary>
    public SDKAchievementType type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
            // Only the five listed types set id; any other value leaves id as it was, which is
            // empty on a new instance.
            switch (_type)
            {
                case SDKAchievementType.Card_Count_30:
                    id = "ACHIEVEMENT_ID_CARD_COUNT_30";
                    break;
                case SDKAchievementType.Card_Star_6_Count_5:
                    id = "ACHIEVEMENT_ID_CARD_STAR_6_COUNT_5";
                    break;
                case SDKAchievementType.Lv_20:
                    id = "ACHIEVEMENT_ID_LV_20";
                    break;
                case SDKAchievementType.PVE_Box_24:
                    id = "ACHIEVEMENT_ID_PVE_BOX_24";
                    break;
                case SDKAchievementType.PVP_Count_50:
                    id = "ACHIEVEMENT_ID_PVP_COUNT_50";
                    break;

            }
        }
    }

    /// <summary>
    /// Reads whether this instance's type is in the shared list, so two instances with the same
    /// type report the same value.
    /// </summary>
    public bool posted
    {
        get
        {
            return achievementsPosted.Contains(type);
        }

        set
        {
            // Assigning records the current type once; a type already in the list is not added
            // again.
            if (!achievementsPosted.Contains(type))
                achievementsPosted.Add(type);
        }
    }


    public static void ResetPosted()
    {
        // Replaces the list with a new empty one, so every type reads as not posted afterwards.
        achievementsPosted = new List<SDKAchievementType>();
    }

}

public static class SDKUtil
{
    /// <summary>
    /// Returns the enum member's name, so member X gives "X"; a numeric value with no named member
    /// gives its digits.
    /// </summary>
    public static string GetEventCode(this SDKGameEvent sdkGameEvent)
    {
        return sdkGameEvent.ToString();
    }
}
