/*
 * Turns a string dictionary into a query fragment, each pair as "&key=value"; an empty dictionary
 * gives an empty string.
 */
using System.Collections.Generic;

static class DictionaryUrlExtension
{

    public static string ToUrlVariables(this Dictionary<string, string> dict)
    {
        string result = string.Empty;
        foreach (KeyValuePair<string, string> kvp in dict)
            result += "&" + kvp.Key + "=" + kvp.Value;
        return result;
    }

}
