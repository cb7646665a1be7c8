/*
 * Animates an experience bar through one or more level-ups with a DOTween sequence. Set works out
 * how many levels the gained experience crosses and what is left over in the final level. It then
 * appends one tween per level, so the slider and its current/total label fill level by level.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

//  经验条
public class ExpBar : MonoBehaviour
{
    private UILabel numLb;
    private UISlider expSld;

    public string maxContent = "Max";

    private void Start()
    {
        numLb = transform.Find("num").GetComponent<UILabel>();
        expSld = transform.Find("Progress Bar").GetComponent<UISlider>();
    }

    private void Update()
    {

    }

    //  设置经验，级别从0开始
    //  expList不含超过人物最大级别的等级经验限制
    public void Set(List<int> expList, int beginLv, int beginExp, int addExp, float duration)
    {

        int totalLv = 0;
        int curLevelExp = 0;

        int totalExp = beginExp + addExp;
        int endLv = 0;
        // Sums per-level requirements from beginLv until the total no longer covers them or the
        // last level is reached. Example: list 100,200,300, beginLv 0, beginExp 50, addExp 300
        // gives a total of 350, which crosses two levels with 50 left in the third.
        for (endLv = beginLv; endLv < expList.Count; endLv++)
        {
            curLevelExp += expList[endLv];
            if (totalExp >= curLevelExp && endLv < expList.Count - 1)
            {
                totalLv++;
            }
            else
            {
                // 剩余溢出部分
                curLevelExp = totalExp - (curLevelExp - expList[endLv]);
                break;
            }
        }
        // Each segment lasts duration divided by the number of levels crossed, and the sequence
        // holds totalLv + 1 segments.
        float tweenDuration = duration / (totalLv == 0 ? 1 : totalLv);
        Sequence tmpSequ = DOTween.Sequence();
        int beginEx = beginExp;
        int singleTotalEx = curLevelExp;
        for (int i = 0; i <= totalLv; i++)
        {
            singleTotalEx = i == totalLv ? curLevelExp : expList[(beginLv + i)];
            tmpSequ.Append(barTweener(beginEx, singleTotalEx, expList[ beginLv + i], tweenDuration));
            beginEx = 0;
        }
    }

    private Tweener barTweener(int begin, int target, int total, float duration)
    {
        return DOTween.To(() => { return begin; }, (float x) =>
        {
            // Happens, for example, when the leftover at the last level exceeds its requirement;
            // the bar then stays full and shows maxContent.
            if (x > total)
            {
                expSld.value = 1;
                numLb.text = maxContent;
            }
            else
            {
                expSld.value = (float)x / total;
                numLb.text = Mathf.RoundToInt(x).ToString() + "/" + total;
            }

        }, target, duration);
    }
}
