using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Build settings read once from the text resource "game_config" (JSON with these field names);
/// fields it leaves out keep their defaults.
/// </summary>
public class GameConfig
{
    public int sub;
    public string loginUI = "LoginController330";

    private static GameConfig config;

    public static GameConfig Config
    {
        get
        {
            if (config == null)
            {
                config = new GameConfig();
                TextAsset text = Resources.Load<TextAsset>("game_config");
                if (text != null)
                    JsonConvert.PopulateObject(text.text, config);
            }
            return config;
        }
    }
}
