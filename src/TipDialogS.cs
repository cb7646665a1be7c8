/*
 * Attaches a long-press tooltip to its GameObject. ShowTip registers LongPressButton handlers. A
 * long press creates a UI_PopupDialogS child under the pressed object, fills it with text from
 * ContentGetter or the content argument, sizes its box around the label and places it left of the
 * object's BoxCollider. Release destroys the popup. Get returns the existing component or adds
 * one.
 */
using UnityEngine;

public class TipDialogS : MonoBehaviour
{
    public StringDelegate ContentGetter;

    private GameObject TipGO;

    public void ShowTip(string content = null)
    {
        // The handlers are assigned, not added, so calling ShowTip again replaces them.
        LongPressButton.Get(gameObject).OnLongPress = delegate(GameObject go)
        {
            GameObject Root = HelixSingleton<SceneMgr>.Instance.Cur;
            // The popup is parented to the pressed object itself.
            Root = go;
            string _content = string.Empty;
            if (Root == null)
            {
                return;
            }

            // ContentGetter takes priority over the argument and is read on each press. With
            // neither set, the tip is empty.
            if (ContentGetter != null)
            {
                _content = ContentGetter();
            }
            else if (content != null)
            {
                _content = content;
            }


            // TipGO holds only the latest popup, and release destroys that one.
            TipGO = NGUITools.AddChild(Root, ResLoader.Load("UI_PopupDialogS") as GameObject);

            UILabel label = TipGO.transform.Find("Label").GetComponent<UILabel>();
            UISprite box = TipGO.transform.Find("box").GetComponent<UISprite>();
            TipGO.name = _content;
            Util.Text(TipGO.transform.Find("Label"), _content);
            TipGO.GetComponent<UIPanel>().sortingOrder = 100;
            TipGO.GetComponent<UIPanel>().depth = 21;
            // The box is 75 wider and 26 taller than the label, and the label is moved to the
            // box's left edge.
            box.width = (int)label.localSize.x + 75;
            box.height = (int)label.localSize.y + 26;
            label.transform.localPosition = new Vector2(-box.width / 2, label.transform.localPosition.y);

            BoxCollider bc = Root.transform.GetComponent<BoxCollider>();
            // Without a BoxCollider the popup stays where the prefab placed it.
            if (bc == null)
            {
                return;
            }
            // The popup's x is placed 5 units left of the collider's left edge, and its y is
            // lowered by 6.
            TipGO.transform.localPosition = new Vector2(bc.center.x - bc.size.x / 2 - 5, TipGO.transform.localPosition.y - 6);

        };

        LongPressButton.Get(gameObject).OnRelease = delegate(GameObject go)
        {
            Object.Destroy(TipGO);
        };
    }

    public static TipDialogS Get(GameObject go)
    {
        TipDialogS tip = go.GetComponent<TipDialogS>();
        if (tip == null)
        {
            tip = go.AddComponent<TipDialogS>();
        }
        return tip;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public delegate string StringDelegate();
}
