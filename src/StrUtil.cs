/*
 * Localises UI text by key. current keeps the language code in PlayerPrefs under "strl", with
 * default "cn".
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class StrUtil
{
    public static string current
    {
        get
        {
            return PlayerPrefs.GetString("strl", "cn");
        }
        set
        {
            PlayerPrefs.SetString("strl", value);
        }
    }

    /// <summary>
    /// Null until the first GetText call loads it.
    /// </summary>
    public static Dictionary<string, Data.LanguageCn> _base_cache;
    /// <summary>
    /// 返回带有换行符代表原始字符串的数据
    /// </summary>
    public static string GetText(this string text)
    {
      
        if (string.IsNullOrEmpty(text))
        {

            return String.Empty;
        }
        if (_base_cache == null)
        {
            Data.LanguageCn.create("str_10001");
            _base_cache = Data.LanguageCn.items;
        }
        // Stored keys hold a literal backslash-n, so "a" + newline + "b" is looked up as "a\nb". A
        // match gets real newlines back; a miss returns the input unchanged.
        var key = text.Replace("\n", "\\n");
        if (_base_cache.ContainsKey(key))
        {
            return _base_cache[key].value.Replace("\\n","\n");
        }
        else
        {
            return text;   
        }
    }

    public static string GetText(this string text, params object[] args)
    {
        return string.Format(GetText(text), args);
    }
}
