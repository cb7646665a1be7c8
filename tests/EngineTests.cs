/*
 * Checks the test engine's scene timing: how much simulated time the splash scene needs before it
 * moves on, and when a scene asked for between frames is loaded.
 */
using UnityEngine;
using Xunit;

[Collection("engine")]
public class EngineTests
{
    [Fact]
    public void SplashMovesToLoginAfterATenthOfASecond()
    {
        EngineHost.Reset();
        EngineHost.RegisterScene("Splash", () => new GameObject("Splash").AddComponent<SplashScene>());
        EngineHost.RegisterScene("Login", () => { });
        EngineHost.LoadScene("Splash");
        // After 0.05 s it is too early; another 0.1 s, 0.15 s in all, passes the tenth of a
        // second.
        EngineHost.RunFor(0.05f);
        Assert.Equal("Splash", EngineHost.ActiveScene);
        EngineHost.RunFor(0.1f);
        Assert.Equal("Login", EngineHost.ActiveScene);
    }

    /// <summary>A scene asked for between frames (as by a typed command) loads before the next frame's Update: the old scene runs no more.</summary>
    [Fact]
    public void SceneAskedBetweenFramesLoadsBeforeTheNextUpdate()
    {
        EngineHost.Reset();
        Ticker city = null;
        EngineHost.RegisterScene("Main", () => city = new GameObject("City").AddComponent<Ticker>());
        EngineHost.RegisterScene("Login", () => { });
        EngineHost.LoadScene("Main");
        EngineHost.Frame();
        Application.LoadLevel("Login");
        EngineHost.Frame();
        Assert.Equal("Login", EngineHost.ActiveScene);
        // There was one update, from the frame before the request; the second frame loaded Login
        // before any Update ran.
        Assert.Equal(1, city.updates);
    }

    class Ticker : MonoBehaviour
    {
        internal int updates;
        void Update() { updates++; }
    }
}
