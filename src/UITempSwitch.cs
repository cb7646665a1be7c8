/*
 * Drives an on/off switch made of child sprites "no" and "off" by playing the UIPlayTween
 * components aimed at them, and reads the state back from the "no" sprite's alpha.
 */
using UnityEngine;

public class UITempSwitch : MonoBehaviour {

    private GameObject On {
        get {
            return transform.Find("no").gameObject;
        }
    }
    private GameObject Off {
        get {
            return transform.Find("off").gameObject;
        }
    }

    public bool checkValue {
        get {
            // True only at an alpha of exactly 1, so a switch midway through its tween reads
            // false.
            return On.GetComponent<UISprite>().alpha == 1;
        }
        set {
            UIPlayTween[] plays = transform.GetComponents<UIPlayTween>();
            foreach (var one in plays) {
                if (one.tweenTarget == On.gameObject) {
                    // A tween plays only when its target's alpha sits at the opposite end from the
                    // requested state; at any alpha between 0 and 1 nothing plays.
                    if (value && On.GetComponent<UISprite>().alpha == 0) {
                        one.Play(true);
                    }
                    if (!value && On.GetComponent<UISprite>().alpha == 1) {
                        one.Play(true);
                    }
                }
                else if (one.tweenTarget == Off.gameObject) {
                    if (value && Off.GetComponent<UISprite>().alpha == 1) {
                        one.Play(true);
                    }
                    if (!value && Off.GetComponent<UISprite>().alpha == 0) {
                        one.Play(true);
                    }
                }
            }
        }
    }

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }
}
