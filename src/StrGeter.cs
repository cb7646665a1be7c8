using UnityEngine;

public class StrGeter : MonoBehaviour {
    private string cache=string.Empty;
	// Use this for initialization
	void Start () {
        // The label is translated once at start; later changes to its text are not translated.
        var label = GetComponent<UILabel>();
        if (label != null)
        {
            cache = label.text;
            label.text = StrUtil.GetText(label.text);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
