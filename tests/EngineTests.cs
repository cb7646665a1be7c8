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

    [Fact]
    public void PlaceholderPrefabClonesAndDestroys()
    {
        EngineHost.Reset();
        var prefab = Resources.Load<GameObject>("UI/NoSuchPanel");
        Assert.Same(prefab, Resources.Load("UI/NoSuchPanel"));
        Assert.Null(GameObject.Find("NoSuchPanel"));
        var box = prefab.transform.Find("bg/title").GetComponent<BoxCollider>();
        box.size = new Vector3(4, 2, 1);
        var clone = (GameObject)Object.Instantiate(prefab);
        var copy = clone.transform.Find("bg/title").GetComponent<BoxCollider>();
        Assert.NotSame(box, copy);
        Assert.Equal(new Vector3(4, 2, 1), copy.size);
        Assert.Same(clone, GameObject.Find("NoSuchPanel(Clone)"));
        Assert.Null(new GameObject("plain").transform.Find("bg"));
        Object.Destroy(clone);
        Assert.True(clone != null);
        EngineHost.Frame();
        Assert.True(clone == null && copy == null);
    }
}
