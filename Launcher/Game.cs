// The host's part of the start: the scenes' root objects, the game's components the scenes and prefabs held, the first scene.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Game
{
    public const string FirstScene = "Splash";

    /// <summary>The game's own components on the prefabs (or "PREFAB:CHILD") whose code expects them (Unity keeps them in the prefab asset).</summary>
    static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>
    {
        { "c/LoginController330", new[] { typeof(LoginController330), typeof(ServerListPanel), typeof(GameStartController) } },
        { "UI/MainCity/MainUIPanel", new[] { typeof(MainCityPanel), typeof(MainCityUI) } },
        { "UI/MainCity/MainUIPanel:ScrollNotice", new[] { typeof(ScrollNoticeController) } },
        { "UI/MainCity/MainUIPanel:TopRight/ResourcesBar", new[] { typeof(ResourcesController) } },
        { "c/UI_Notice_WebView", new[] { typeof(NoticeWeb) } },
    };

    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
    {
        { FirstScene, () => Make("Splash", typeof(SplashScene)) },
        { "Login", () =>
            {
                Make("UI Root/Camera");
                Make("GameInit", typeof(GameInit));
            } },
        { "SceneLoading", () =>
            {
                Make("UI Root/Camera");
                Make("Loading", typeof(LoadingScript));
            } },
        { "Main", () =>
            {
                Make("UI Root/Camera/CityMainUIBase", typeof(BundlePreLoad));
                Make("MainCity", typeof(MainCityController));
            } },
        { "SceneBattle", () =>
            {
                Make("UI Root/Camera");
                foreach (var path in new[] { "HeroLayer", "TopUI", "Wave", "Time", "TopRight/Pause", "skillAnimationPanel", "stageEvents", "bossGrid" })
                    Make(path);
                // The controller starts disabled in the scene; its Awake (StartAvg) enables it.
                var go = Make("BattleScene");
                go.SetActive(false);
                go.AddComponent<BattleSceneController>().enabled = false;
                go.SetActive(true);
            } },
    };

    /// <summary>Resets the engine, writes the data tables for the server on serverPort, registers the scenes and loads the first.</summary>
    public static void Start(int serverPort)
    {
        EngineHost.Reset();
        DataTables.Write(serverPort);
        foreach (var scene in scenes) EngineHost.RegisterScene(scene.Key, scene.Value);
        foreach (var prefab in prefabs)
        {
            // "PREFAB:CHILD" names a child of the prefab.
            string[] parts = prefab.Key.Split(':');
            foreach (var asset in new[] { Resources.Load(parts[0]), Resources.Load<GameObject>(parts[0]) })
                foreach (var type in prefab.Value)
                    (parts.Length > 1 ? ((GameObject)asset).transform.Find(parts[1]).gameObject : (GameObject)asset).AddComponent(type);
        }
        // The main city's resource bar lists stamina, gold and diamonds.
        foreach (var bar in new[] { Resources.Load("UI/MainCity/MainUIPanel"), Resources.Load<GameObject>("UI/MainCity/MainUIPanel") })
            ((GameObject)bar).GetComponentInChildren<ResourcesController>(true).needs = new List<ResType> { ResType.Ap, ResType.Gold, ResType.Diamond };
        EngineHost.LoadScene(FirstScene);
        EngineHost.RunFor(1f);
    }

    /// <summary>Creates a root (marked as a placeholder, so lookups under it find blank children) and the path below it; adds the components to the last object.</summary>
    static GameObject Make(string path, params Type[] components)
    {
        int slash = path.IndexOf('/');
        var root = new GameObject(slash < 0 ? path : path.Substring(0, slash));
        EngineHost.MarkPlaceholder(root);
        var go = slash < 0 ? root : root.transform.Find(path.Substring(slash + 1)).gameObject;
        foreach (var type in components) go.AddComponent(type);
        return go;
    }
}
