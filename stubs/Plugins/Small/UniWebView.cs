// Stands in for the UniWebView plug-in: a plain view that keeps its url and prints it when shown.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None
}

public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;
}

public static class UniWebViewHelper
{
    public static int screenWidth
    {
        get { return Screen.width; }
    }

    public static int screenHeight
    {
        get { return Screen.height; }
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

    public event LoadCompleteDelegate OnLoadComplete;

    public string url;
    public bool backButtonEnable = true;
    public bool toolBarShow;
    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets();

    // Nothing is fetched: a url counts as loaded, an empty one fails.
    public void Load()
    {
        if (OnLoadComplete != null)
        {
            bool ok = !string.IsNullOrEmpty(url);
            OnLoadComplete(this, ok, ok ? null : "no url");
        }
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        Debug.Log("UniWebView: show " + url);
        if (finishAction != null)
        {
            finishAction();
        }
    }

    // No page history or cache is kept.
    public void GoBack()
    {
    }

    public void CleanCache()
    {
    }
}
