/*
 * Holds build and version settings read as JSON from the version_inf text resource and exposed
 * through the lazily created static inf. GetVersionUrl picks a version-server URL from sub.
 * CleanBBundle deletes the downloaded resource folder and its progress keys for early versions
 * whose resource list lacks the current version.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class VersionInf {
    public int build;

    [Newtonsoft.Json.JsonIgnore]
    private static VersionInf _inf;
    public int platform;
    public int sub;
    public string version = string.Empty;
    public string version_jp = "1.0.0";
    public string variant = "cn";

    [Newtonsoft.Json.JsonIgnore]
    public static VersionInf inf {
        get {
            // Loads once; later reads return the cached instance, including a fallback one.
            if (_inf == null) {
                var asset = Resources.Load("version_inf") as TextAsset;
                if (asset != null) {
                    var jsonstr = asset.text;
                    _inf = JsonConvert.DeserializeObject<VersionInf>(jsonstr);
                }

                // Reached when the resource is missing or deserializes to null; the defaults give
                // build 100, platform 1 and version 1.0.0.
                if (_inf == null) {
                    _inf = new VersionInf();
                    _inf.build = 100;
                    _inf.platform = 1;
                    _inf.version = "1.0.0";
                    _inf.version_jp = "1.0.0";
                    _inf.sub = 0;
                }
            }

            return _inf;
        }
    }

    public string GetVersionUrl() {
        Data.VersionUrl url = null;
        // sub picks a Data.VersionUrl entry. For 100, 0, 1, 5 and 8, a missing entry falls through
        // to entry 99 after the switch, while 3 and 6 return fixed addresses.
        switch (sub) {
            case 100:
                url = Data.VersionUrl.create(0);
                if (url != null)
                    return url.url;
                break;
            case 0:
                url = Data.VersionUrl.create(1);
                if (url != null)
                    return url.url;
                break;
            case 1:
                url = Data.VersionUrl.create(1);
                if (url != null)
                    return url.url;
                break;
            case 3:
                return "https://version-kr.game-server.example";
            case 6:
                return "https://version-jp.game-server.example";
            case 5:
                url = Data.VersionUrl.create(2);
                if (url != null)
                    return url.url;
                break;
            case 8:
                url = Data.VersionUrl.create(1);
                if (url != null)
                    return url.url;
                break;
            default:
                return Data.VersionUrl.create(99).url;
        }
        return Data.VersionUrl.create(99).url;
    }

    public void CleanBBundle() {
        string version = this.version;
        string text = UnityEngine.Application.persistentDataPath + "/Res/";
        if (!Directory.Exists(text)) {
            return;
        }
        if (!File.Exists(text + "resources_info.txt")) {
            return;
        }
        string text2 = File.ReadAllText(text + "resources_info.txt");
        if (string.IsNullOrEmpty(text2)) {
            return;
        }
        // For version 1.3.0 this looks for "bundle,1.3.0." in the file; a match means nothing is
        // cleaned.
        if (text2.Contains("bundle," + version + ".")) {
            return;
        }
        string[] array = version.Split(new char[]
        {
					'.'
        });
        // Needs exactly three dotted parts; any other form leaves the files untouched.
        if (array.Length != 3) {
            return;
        }
        int num = 1;
        int num2 = 0;
        int.TryParse(array[0], out num);
        int.TryParse(array[1], out num2);
        // An unparsable part reads as 0 because TryParse zeroes it on failure. Only versions with
        // major at most 1 and minor at most 4 wipe: 1.4.2 does, while 1.5.0 and 2.0.0 do not.
        if (num <= 1 && num2 <= 4) {
            Directory.Delete(text, true);
            if (PlayerPrefs.HasKey("finished")) {
                PlayerPrefs.DeleteKey("finished");
            }
            if (PlayerPrefs.HasKey("total")) {
                PlayerPrefs.DeleteKey("total");
            }
        }
    }
}
