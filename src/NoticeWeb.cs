/*
 * Shows the notice URL from player data in a native UniWebView fitted to the screen rectangle of
 * SizeWidget. Awake and OnDestroy pair the registration of close on the Alert_Open event, so an
 * alert removes this view. Start wires the close and back buttons, creates the web view, computes
 * its insets and starts loading. OnLoadComplete displays the view only after a successful load.
 */
using UnityEngine;

/// <summary>
/// 言情链接，界面框架有规定设计的大小不能移动
/// </summary>
public class NoticeWeb : MonoBehaviour
{
    public GameObject SureBtn;
    public GameObject BackBtn;
    public GameObject SizeWidget;
    private UniWebView webView;

    private void Awake()
    {
        EventMgr.Ins.RegistEvent(EvtType.Alert_Open, close);
    }

    private void OnEnable()
    {
        // 已加载过，再次显示时不自动弹窗
        PlayerData.Instance.isAutoShowNotice = 0;
    }

    private void OnDestroy()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Alert_Open, close);
    }

    void close(params object[] args)
    {
        // Comparing this to null uses Unity's overloaded equality, which catches a component that
        // is already destroyed when the event fires late.
        if (this == null)
            return;
        if (this.gameObject == null)
            return;
        if (!this.isActiveAndEnabled)
            return;
        Destroy(this.gameObject);
    }
    
    private void Start()
    {
        // Shared by the back button, the black backdrop and SureBtn; it clears the web view's
        // cache before destroying this object.
        System.Action closeWebView = () =>
        {
            if (webView != null)
                webView.CleanCache();
            Destroy(this.gameObject);
        };
        //点击关闭panel
        Util.OnClickBtn(this.transform.Find("box/btnBack"), () =>
        {
            closeWebView();
        }, true);

        Util.OnClick(this.transform.Find("Black"), delegate(GameObject go)
        {
            closeWebView();

        }, false);

        if (SureBtn != null)
            Util.OnClick(SureBtn, delegate(GameObject go)
            {
                closeWebView();
            }, true);

        //后退按钮
        if (BackBtn != null)
            Util.OnClick(BackBtn, delegate(GameObject go)
            {

                if (webView != null)
                    webView.GoBack();
            }, true);

        // The web view's settings must be in place before Load, which is called inside the
        // SizeWidget block.
        webView = NGUITools.AddChild<UniWebView>(this.gameObject).GetComponent<UniWebView>();
        if (webView == null) return;
        webView.url = PlayerData.Instance.noticeURL;
        webView.backButtonEnable = false;
        webView.toolBarShow = false;
        webView.OnLoadComplete += OnLoadComplete;

        // Without SizeWidget, no insets are set and Load is never called, so nothing is displayed.
        // Any exception from the camera lookup or the inset math is only logged.
        if (SizeWidget != null)
        {
            try
            {

                setInsets(SizeWidget.transform, GameObject.Find("UI Root/Camera").GetComponent<Camera>());
                webView.Load();
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
            }
        }
    }

    /// <summary>
    /// Converts the widget's bounds into screen pixels and then into UniWebView screen units,
    /// setting each inset as the distance from that screen edge. Example: Screen.width 1080 and a
    /// helper width of 360 give a ratio of one third. A minimum x of 90 becomes left 30, and a
    /// maximum x of 990 becomes 330, so right is 360 - 330 = 30.
    /// </summary>
    private void setInsets(Transform panel, Camera camera)
    {
        UIWidget widget = panel.GetComponent<UIWidget>();
        if (widget == null)
            return;

        var virtualWorldCorners = widget.CalculateBounds().min;
        var virtualWorldCorners1 = widget.CalculateBounds().max;
        // CalculateBounds returns points relative to the widget, so they are moved into world
        // space before the camera projects them.
        virtualWorldCorners = panel.TransformPoint(virtualWorldCorners);
        virtualWorldCorners1 = panel.TransformPoint(virtualWorldCorners1);

        virtualWorldCorners = camera.WorldToScreenPoint(virtualWorldCorners);
        virtualWorldCorners1 = camera.WorldToScreenPoint(virtualWorldCorners1);

        float width_ratio = (UniWebViewHelper.screenWidth + 0f) / Screen.width;
        float height_ratio = (UniWebViewHelper.screenHeight + 0f) / Screen.height;

        int x = Mathf.RoundToInt(virtualWorldCorners.x * width_ratio);
        int x1 = Mathf.RoundToInt(virtualWorldCorners1.x * width_ratio);
        int y = Mathf.RoundToInt(virtualWorldCorners.y * height_ratio);
        int y1 = Mathf.RoundToInt(virtualWorldCorners1.y * height_ratio);

        int insets_left = x;

        int insets_bottom = y;

        int insets_right = UniWebViewHelper.screenWidth - x1;

        int insets_top = UniWebViewHelper.screenHeight - y1;

        webView.insets.left = insets_left;

        webView.insets.bottom = insets_bottom;

        webView.insets.right = insets_right;

        webView.insets.top = insets_top;
    }

    private void Update()
    {

    }

    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (success)
        {
            // The view is shown only on success; on failure it stays hidden and the error is only
            // logged.
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            Debug.Log("load succeed");
        }
        else
        {
            Debug.Log("Something wrong in web view loading: " + errorMessage);
        }
    }

}
