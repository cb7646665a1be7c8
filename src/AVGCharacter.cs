/*
 * Controls one character portrait on stage. It tints the body and Face textures to show whether
 * the character is speaking, swaps the Face texture by avatar name, and places one emotion prefab
 * under Emo. AVGManager creates these objects and calls refeshFace, IsTalking and AddEMO on them
 * for each dialog line.
 */
using System;
using UnityEngine;

public class AVGCharacter : MonoBehaviour 
{
    public GameObject Face,Emo;
    UITexture texture;
	/// <summary>
	/// Non-speakers get both textures tinted grey (100/255) at full alpha. Speakers go back to
	/// plain white, so the same portrait toggles without being reloaded.
	/// </summary>
	public void IsTalking(bool IsTalking)
	{
		if(IsTalking == false)
		{
			this.gameObject.GetComponent<UITexture>().color = new Color32(100,100,100,255);
			Face.GetComponent<UITexture>().color = new Color32(100,100,100,255);
		}
		else
		{
			this.gameObject.GetComponent<UITexture>().color = new Color32(255,255,255,255);
			Face.GetComponent<UITexture>().color = new Color32(255,255,255,255);
		}
	}

	public void ClearEMO()
	{
		NGUITools.DestroyChildren(Emo.transform);
	}

	/// <summary>
	/// The current emotion is always cleared first, so ID 0 only removes it. Any other ID loads
	/// emo_ID and offsets it by that prefab's own AVGEmo x and y.
	/// </summary>
	public void AddEMO(int ID)
	{
		ClearEMO();
        if (ID != 0)
        {
			GameObject go = GameObject.Instantiate(ResLoader.Load("AVG/Emo/emo_" + ID)) as GameObject;
            if (go != null)
            {
                go.transform.parent = Emo.transform;
                go.transform.localScale = new Vector3(1, 1, 1);
                AVGEmo d = go.GetComponent<AVGEmo>();
                go.transform.localPosition = new Vector3(d.x, d.y, 0);
            }
        }
    }

    /// <summary>
    /// Only the segment after the first underscore decides the result. "12_b" loads card/story/12_b
    /// onto Face, and "12_a" clears the face texture. A name with no underscore leaves the face
    /// unchanged.
    /// </summary>
    public void refeshFace(string name)
    {
        string[] str = name.Split('_');
        if (str.Length > 1)
        {
			bool result = (str[1].CompareTo("a") != 0);
			if(result)
			{
				UITexture texture = Face.GetComponent<UITexture>();
	            if (texture != null)
	            {
	                texture.mainTexture = ResLoader.Load("card/story/" + name) as Texture;
	            }
			}
			else
			{
				UITexture texture = Face.GetComponent<UITexture>();
	            if (texture != null)
	            {
	                texture.mainTexture = null;
	            }
			}
        }
    }

    void OnDestroy()
    {
    }
}
