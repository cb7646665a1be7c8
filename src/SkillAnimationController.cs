/*
 * Plays a skill cut-in as a row of UI cells, each of which shows a skin texture and fades through
 * TweenAlpha. While it runs, the battle HP bars are hidden and the skill's title and dialog text
 * are shown. Each playSkillAnimation call adds a batch of cells whose size comes from cellTarget
 * and restarts the AniFinished timer. When that timer fires, it destroys the cells, hides the
 * text, resets the batch index, shows the HP bars again and restores background music volume.
 * pause and resume cancel or clear a cut-in from outside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SkillAnimationController : MonoBehaviour
{
    private int targetIndex = 0;
    /// <summary>
    /// Cell counts for successive calls before a reset: 12, then 9, 6 and 3. targetIndex walks this
    /// array, and the guard in playSkillAnimation stops a fifth call.
    /// </summary>
    private Int32[] cellTarget = new Int32[] { 12, 9, 6, 3 };

    [SerializeField, Range(0, 0.5f)]
    public float cellFadeSpeed = 0.05f;
    [SerializeField, Range(0, 0.1f)]
    public float cellStepSpeed = 0.0000000f;

    void Start()
    {
    }

    IEnumerator createCell(int index, int delayIndex, int steps, int skinId)
    {
        yield return new WaitForSeconds(0.01f * (delayIndex));
        GameObject cell = NGUITools.AddChild(gameObject, ResLoader.Load("PrefSkillAnimationCell") as GameObject);
        // Cells step 80 units left per delayIndex. For example, cell 1 sits at x=400 and cell 12
        // at x=-480.
        cell.transform.localPosition = new Vector3(480 - 80 * delayIndex, 0, 0);//比最大移动-80，拉升起始坐标
        cell.name = "cell";
        UITexture bg = cell.transform.Find("bg").GetComponent<UITexture>();
        UITexture content = cell.transform.Find("content").GetComponent<UITexture>();
        bg.depth = 199 + delayIndex;
        content.depth = 200 + delayIndex;
        Util.DoTexture(content.transform, Util.GetSkinPathWithId(index, skinId, SkinType.Story), false, false);

        // The last cell of a batch never fades. Every other cell starts its TweenAlpha
        // delayIndex*0.02s after its own creation delay of delayIndex*0.01s. For example, cell 2
        // appears at 0.02s and starts fading at 0.06s.
        if (delayIndex != steps)
        {
            StartCoroutine(tween(cell.transform, delayIndex * 0.02f));
        }
    }

    IEnumerator tween(Transform node, float delay)
    {

        yield return new WaitForSeconds(delay);
        if (node != null)
        {
            var comps = node.GetComponentsInChildren<TweenAlpha>();
            foreach (var one in comps)
            {
                one.PlayForward();
            }
        }
    }



    public void playSkillAnimation(int index,int passedFrames,string textIndex="", int skinId=0)
    {
        if (targetIndex > 3)
        {
            return;
        }
		
		if (BattleSceneController.Instance != null)
		{
	        BattleSceneController.Instance.SetHpBarVisable(false);
		}

        // Stopping by name works because AniFinished is always started by name. Each new call
        // therefore restarts the end timer instead of stacking a second one.
        StopCoroutine("AniFinished");
        int target = cellTarget[targetIndex];
        targetIndex++;
        for (int i = 1; i <= target; i++)
        {
            StartCoroutine(createCell(index, i, target, skinId));
        }
		PlayText (index,textIndex);
        // The cut-in ends after max(1 - passedFrames/60, 0.01*target) seconds. For example,
        // passedFrames=30 and target=12 give max(0.5, 0.12)=0.5s, and passedFrames≥60 gives the
        // floor of 0.12s.
        StartCoroutine("AniFinished", Mathf.Max(1f - passedFrames / 60.0f, 0.01f * target));
    }


    IEnumerator AniFinished(float delay)
    {
        yield return new WaitForSeconds(delay);
        var comps = gameObject.GetComponentsInChildren<Transform> ();
        foreach (var child in comps) {
            // GetComponentsInChildren includes this object's own Transform. The name check keeps
            // this object, and any child with the same name, from being destroyed.
            if(child.gameObject.name!=gameObject.name)
                GameObject.Destroy(child.gameObject);
        }
        StopText();
        yield return new WaitForSeconds(0);
        targetIndex = 0;
		
		if (BattleSceneController.Instance != null)
		{
	        BattleSceneController.Instance.SetHpBarVisable(true);
		}

        yield return new WaitForSeconds(1f);
        AudioManager.Instance.scaleBgm(AudioManager.Instance.BgmVolume);
    }

    public void pause()
    {
        StopCoroutine("AniFinished");
    }
    public void resume()
    {
        targetIndex = 0;
        NGUITools.DestroyChildren(transform);
    }
    private void PlayText(int id,string index="")
    {
        if (SkillTextController.Instance!=null)
        {
			SkillTextController.Instance.Play(id,index);
        }
    }
    private void StopText()
    {
       if (SkillTextController.Instance != null)
        {
             SkillTextController.Instance.Stop();
        }
    }
}
