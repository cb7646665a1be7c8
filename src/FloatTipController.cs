/*
 * Shows floating combat text: SetString picks the text material by damage type, sets the text,
 * then moves the tip 80 units upward over 0.3 seconds and destroys its GameObject when the tween
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class FloatTipController: MonoBehaviour {

	public Text num;

	public List<Material> type;

	// Use this for initialization
	void Start () {
	}
    
	// Update is called once per frame
	void Update () {
	
	}

	private void SetTipMaterial(int index)
    {
        if(index >= type.Count)
            return;
        num.material = type[index];
       
    }
    
	public void SetString (string str,DamageType index, bool isSelf){
        // The integer value of the DamageType indexes type directly, so the list needs an entry
        // for each value passed.
        num.material = type[(int)index];
        num.text = str;

		RectTransform rt = this.gameObject.GetComponent<RectTransform> ();
		Vector2 newPos = new Vector2 (rt.anchoredPosition.x, rt.anchoredPosition.y + 80);
		// A jump power of 0 with one jump gives a straight rise.
		rt.DOJumpAnchorPos (newPos, 0f, 1, 0.3f).OnComplete (finished);		//full animation
    }
	private void finished(){
		Destroy (gameObject);
	}

}
