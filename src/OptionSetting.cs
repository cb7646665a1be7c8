/*
 * Keeps player options in PlayerPrefs behind a singleton, so every property read goes to storage
 * and every write persists immediately. Audio flags are stored as strings, quality and the
 * first-push marker as ints, the voice language as an enum name, and push switches as a string
 * array. Setting the push array also forwards it to the SDK and removes each switched-off push by
 * its 1-based slot.
 */
using UnityEngine;

public class OptionSetting : HelixSingleton<OptionSetting>
{
    public enum Language
    {
        jp,
        cn,
    }

    /// <summary>
    /// Push ids as IsPushOn reads them (1-based slots of PushOption); Study is the last of the six.
    /// </summary>
    public enum eType
    {
        Study = 6,
    }

    public bool MainAudio
    {
        get 
        { 
            // bool.ToString writes "True" or "False" and bool.Parse ignores case, so values
            // round-trip; an unset key reads as on, and a stored string that is not a boolean
            // makes Parse throw.
            return bool.Parse(PlayerPrefs.GetString("option_main_audio", "true")); 
        }
        set 
        { 
            PlayerPrefs.SetString("option_main_audio", value.ToString());
        }
    }

    public bool VoaAudio
    {
        get
        {
            return bool.Parse(PlayerPrefs.GetString("option_voa_audio", "true"));
        }
        set
        {
            PlayerPrefs.SetString("option_voa_audio", value.ToString());
        }
    }

    public bool BgmAudio
    {
        get
        {
            return bool.Parse(PlayerPrefs.GetString("option_bgm_audio", "true"));
        }
        set
        {
            PlayerPrefs.SetString("option_bgm_audio", value.ToString());
        }
    }

    public bool SeAudio
    {
        get
        {
            return bool.Parse(PlayerPrefs.GetString("option_se_audio", "true"));
        }
        set
        {
            PlayerPrefs.SetString("option_se_audio", value.ToString());
        }
    }

    public int Quality   
    {
        get
        {
            return PlayerPrefs.GetInt("option_quality", 1);
        }
        set
        {
            PlayerPrefs.SetInt("option_quality", value);
        }
    }

    //是否接受推送通知
    public bool IsPushOn(int id)
    {
        int length = PushOption.Length;
        // Ids are 1-based, so id 6 (Study) reads slot 5; an id outside 1 to the array length is
        // treated as off, and any slot other than "0" counts as on.
        if (id < 1 || id > length) return false;

        return PushOption[id - 1] != "0";
    }

    public bool IsFirstPush()
    {
        // Reading has a side effect: the first call stores 1 and returns true, and every later
        // call returns false.
        int times = PlayerPrefs.GetInt("option_ispush", 0);
        if (times == 0)
        {
            PlayerPrefs.SetInt("option_ispush", 1);
            return true;
        }
        return false;
    }

    public Language  language   
    {
        get
        {
            string lang = PlayerPrefs.GetString("option_voice_language", "jp");

            if (lang == "cn")
                return Language.cn;
            else if (lang == "jp")
                return Language.jp;
            else
                return Language.cn;
        }
        set
        {
            // Enum names are stored, matching the strings the getter compares.
            PlayerPrefs.SetString("option_voice_language", value.ToString());
        }
    }

    public static string LanguagePath
    {
        get
        {
            // Maps the instance language to its voice folder; cn and any unexpected value use the
            // ch folder.
            switch (Instance.language)
            {
                case Language.cn:
                    return "se/voice/ch";

                case Language.jp:
                    return "se/voice/jp";

                default:
                    return "se/voice/ch";
            }
        }
    }

    public string[] PushOption
    {
        get
        {
            return PlayerPrefsX.GetStringArray("option_push", "0", 6);
        }

        set
        {
            // A null array is ignored without touching storage or the SDK.
            if (value == null) return;
            PlayerPrefsX.SetStringArray("option_push", value);
            Debug.Log("======option_push length" + value.Length);
            // The whole array goes to the SDK tag filter first, then each "0" slot is removed by
            // its 1-based index, the same numbering as IsPushOn; for {"1","0"} push 2 is removed.
            SDKManager.instance.jpush_filteTags(value);
            int index = 1;
            foreach(var one in value)
            {
                if (one == "0")
                {
                    SDKManager.instance.jpush_removePush(index);
                }
                index++;
            }
        }
    }

}
