/*
 * Shows one log entry as a coloured speaker-name line followed by the content, both passed through
 * StrUtil.GetText. An empty name falls back to the str_10251 text.
 */
using UnityEngine;

public class AVGLogBox : MonoBehaviour
{
    
    public UILabel info;
    public void SetInfo(string name, string content)
    {
        if(string.IsNullOrEmpty(name))
        {
            name = StrUtil.GetText("str_10251");
        }
        info.text = "[FFCA03FF]"+ StrUtil.GetText(name) +"[-]\n"+ StrUtil.GetText(content);
    }

	// Use this for initialization
    void Start()
    {
        if (info == null)
        {
            // Finds the child named info when the field was not assigned.
            info = gameObject.transform.FindChild("info").GetComponent<UILabel>();
        }
    }
}
