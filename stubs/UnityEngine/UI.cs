// Stands in for the UnityEngine.UI widgets the game names (Text, Image), and the UnityEngine.Events, EventSystems and SceneManagement types.
using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// Text and Image hold plain fields here; Unity's are properties, and setting them marks the
    /// graphic for rebuilding.
    /// </summary>
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public Material material;
        public int fontSize = 14;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Material material;
        public float fillAmount = 1f;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.ActiveScene }; }
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName, false, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            EngineHost.RequestScene(sceneName, false, op);
            return op;
        }
    }
}
