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
        EngineHost.RunFor(0.05f);
        Assert.Equal("Splash", EngineHost.ActiveScene);
        EngineHost.RunFor(0.1f);
        Assert.Equal("Login", EngineHost.ActiveScene);
    }
}
