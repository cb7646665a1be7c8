/*
 * A lazily created singleton animates changes to numeric UILabels. DoFx parses the new value; Tip
 * spawns a "+value" popup under the label, and Decrease has updateLabel build a stepped list of
 * numbers that doRepeate shows one at a time in a coroutine on the label.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class LabelFx : MonoBehaviour
{
    public enum FxType { Scale, Fade, Tip, Decrease }
    static LabelFx instance;
    /// <summary>
    /// First access creates a new GameObject holding the instance.
    /// </summary>
    public static LabelFx Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("LabelFx");
                instance = go.AddComponent<LabelFx>();
            }
            return instance;
        }
    }


    GameObject TipMod
    {
        get
        {
            return null;
        }
    }
    public void DoFx(Transform target, string valueTo, FxType type)
    {
        UILabel lab = target.GetComponent<UILabel>();
        if (lab == null)
        {
            return;
        }
        int valueT = 0;
        int valueF = 0;
        if (!int.TryParse(valueTo, out valueT))
        {
            return;
        }

        // A non-numeric current text is replaced outright, except for Tip, which does not read it.
        if (!int.TryParse(lab.text, out valueF) && type != FxType.Tip)
        {
            lab.text = valueTo;
            return;
        }
        GameObject fxgo;
        switch (type)
        {
            case FxType.Tip:
                fxgo = NGUITools.AddChild(target.gameObject, ResLoader.Load<GameObject>("LabelTip"));

                fxgo.GetComponentInChildren<UILabel>().text = "+" + valueTo;
                break;
            case FxType.Scale:
                break;
            case FxType.Fade:
                break;
            case FxType.Decrease:
                updateLabel(lab, valueF, valueT);
                break;
        }


    }

    void updateLabel(UILabel lab, int from, int to)
    {
        // Differences under 10 are written at once without animation.
        if (Mathf.Abs(from - to) < 10)
        {
            lab.text = to.ToString();
            return;
        }
        List<int> display = new List<int>();
        display.Add(from);
        int iteraterCount = 8;
        // The step size uses integer division before the float conversion: 100 to 55 gives 45 / 8
        // = 5, so the frames are 100, 95, 90 … 60, then 55.
        float pets = Mathf.Abs(from - to) / iteraterCount * 1.0f;
        int symbol = from - to <= 0 ? 1 : -1;
        int fromT = from;
        for (int i = 0; i < iteraterCount; i++)
        {
            int a = (int)(fromT + symbol * pets);
            fromT = a;
            // Clamps each step to the target so the count never overshoots it.
            a = symbol >= 0 ? a < to ? a : to : a > to ? a : to;//walarant symbol
            display.Add(a);
        }
        display.Add(to);
        // The coroutine runs on the label, so the animation stops if the label object is disabled
        // or destroyed.
        lab.StartCoroutine(doRepeate(display, lab));
    }

    IEnumerator doRepeate(List<int> display, UILabel lab)
    {
        yield return new WaitForSeconds(0);
        float dur = 0.05f;
        Vector3 oriPos = lab.transform.localPosition;
        for (int i = 0; i < display.Count; i++)
        {
            // Each value shows for 0.05 s, about half a second for all 10 values.
            lab.text = string.Empty + display[i];
            yield return new WaitForSeconds(dur);
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
