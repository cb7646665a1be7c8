/*
 * Types dialogue text into Content with a DOTween string tween and scrolls ContentRoot upward as
 * the printed text grows past one line. WriteStart uses whatever text is already in Content as its
 * target, so callers must set Content.text first. WriteFinish jumps straight to the full text.
 * Both report completion through their callback.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;

public class AVGDialogueBOX : MonoBehaviour {
	
	public UILabel Name;
	public UILabel Content;

	public Transform ContentRoot;
	public TypewriterEffect Writer;
	public float timePerChar = 0.1f;
	private string currentStr = null;
	private TweenerCore<string, string, StringOptions> tween;
    private int lines = 0;
    /// <summary>
    /// Returns without calling cbk when WriteStart recorded no text or Content is missing.
    /// </summary>
    public void WriteFinish(Action cbk=null)
    {
        if (string.IsNullOrEmpty(currentStr))
        {
            return;
        }
        if (Content == null)
        {
            return;
        }
        if (tween != null)
        {
            // Stops the running typewriter tween before the text is overwritten.
            tween.Kill();
            tween = null;
        }
        Content.text = currentStr;
        if (cbk != null)
        {
            cbk();
        }
    }
	public void WriteStart(Action cbk=null)
	{
		if(Content == null){
			return;
		}
		if(ContentRoot == null)
        {
            return;
        }
        // Resets the scroll so that Update measures the new text from the top.
        lines = 0;
        ContentRoot.localPosition=new Vector3(ContentRoot.localPosition.x,0,0);
		currentStr = Content.text;
		if(string.IsNullOrEmpty(currentStr)){
			return;
		}
		Content.text = string.Empty;
        char[] str = currentStr.ToCharArray();
		int length = str.Length;
		if(tween!=null)
        {
            tween.Kill();
        }
        // The duration grows with the text length: 20 characters at 0.1 s each take 2 s.
        tween = DOTween.To(() => Content.text, x => Content.text = x, currentStr, timePerChar*length)
			.OnComplete(()=>{
				if(cbk!=null)
                {
                    cbk();
                }
            });
        
	}

    public void Update()
    {
        if(ContentRoot ==null)
        {
            return;
        }
        // The line count is the printed height divided by 45, truncated. A height of 135 gives 3,
        // which moves ContentRoot up to y = 72, that is (3 - 1) * 36. The position changes only
        // when the count is above 1 and differs from the last frame's count.
        int a= (int)(Content.printedSize.y / 45);
        if (a > 1 && a!=lines)
        {
            ContentRoot.localPosition = new Vector3(ContentRoot.localPosition.x, (a-1) * 36, 0);
        }
        lines = a;
    }

		
}
