/*
 * Shows the player's PVP team as up to five Spine hero figures in a row. On enable it waits one
 * second, then fills the hero container with each team member's skeleton. If a hero's skin asset
 * is missing, a default skeleton is used. It then springs the occupied slots into centred
 * positions. Level-up and score-up calls play a one-shot combo animation on every shown hero, and
 * its end handler returns each hero to looping idle. On disable the container is destroyed and the
 * list reset, so the next enable builds it again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class PVPUI : MonoBehaviour
{
    public float cellWidth = 195;
    Transform HerosTs
    {
        get
        {
            // If the container is missing, for example after OnDisable destroyed it, a new one is
            // loaded from the prefab under "PVP".
            var trans = transform.Find("PVP/PVP_Heros");
            if (trans == null)
            {
                var go = NGUITools.AddChild(transform.Find("PVP").gameObject, ResLoader.Load("PVP/PVP_Heros") as GameObject);
                go.name = "PVP_Heros";
                trans = go.transform;
            }
            return trans;
        }
    }

    List<SkeletonAnimation> currentSkeletons;
    private void Start()
    {
    }
    IEnumerator late(Action action)
    {

        yield return new WaitForSeconds(1);
        if (action != null)
            action();
    }
    void OnEnable()
    {
        StartCoroutine(late(() =>
        {
            updateSkeletons();
        }));
    }
    void OnDisable()
    {
        Destroy(HerosTs.gameObject);
        currentSkeletons = new List<SkeletonAnimation>();
    }
    public void OnLevelUp()
    {
        currentSkeletons.ForEach(k =>
        {
            k.loop = false;
            k.AnimationName = "combo_skill";
        });
    }
    public void OnScoreUp()
    {
        currentSkeletons.ForEach(k =>
        {
            k.loop = false;
            k.AnimationName = "combo_skill";
        });
    }
    public void updateSkeletons()
    {
        var team = PVPManager.Instance.pvpTeam;

        var rootTrans = HerosTs;
        if (rootTrans == null)
            return;

        currentSkeletons = new List<SkeletonAnimation>();

        // 设置预制体形象
        for (int i = 0; i < 5; i++)
        {
            // Expects at least five children in the container, because GetChild throws for a
            // missing index; slots beyond the team size are hidden.
            var child = rootTrans.GetChild(i);
            child.gameObject.SetActive(i < team.Count);


            if (i < team.Count)
            {
                HeroCard card = team[i];

                var ske = child.GetComponentInChildren<SkeletonAnimation>();

                string heroID = card.baseCard.pic.ToString();
                string skinPath = Util.GetSkinPath(card.typeId, SkinType.Skeleton, false);

                SkeletonDataAsset skeletonDataAsset = ResLoader.Load(skinPath) as SkeletonDataAsset;
                if (skeletonDataAsset == null)
                {
                    print(skinPath + "not found!");
                    skeletonDataAsset = ResLoader.Load("spine/30501/30501_SkeletonData") as SkeletonDataAsset;
                }



                ske.skeletonDataAsset = skeletonDataAsset;
                if (ske.state == null)
                {
                    ske.state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
                    if (ske.Skeleton != null)
                        Debug.Log(("init suc"));

                }

                ske.Initialize(true);
                // When a track ends and its current entry reads "combo_skill", the Idle coroutine
                // switches that hero back to idle.
                ske.state.End += (state, trackIndex) =>
                {
                    if (state.GetCurrent(trackIndex).ToString() == "combo_skill")
                        StartCoroutine(Idle(ske));
                };
                currentSkeletons.Add(ske);
            }
        }

        // 并排
        for (int i = 0; i < team.Count; i++)
        {
            var child = rootTrans.GetChild(i);
            // Centres the row on x = 0: with three heroes and a width of 195, the targets are
            // -195, 0 and 195.
            child.GetComponent<SpringPosition>().target = new Vector3(i * cellWidth - (team.Count - 1) * cellWidth / 2, 0);
            child.GetComponent<SpringPosition>().enabled = true;
        }
    }
    IEnumerator Idle(SkeletonAnimation go)
    {
        yield return new WaitForSeconds(0);
        // Resets to the setup pose so the combo's last pose does not carry into the looping idle.
        go.skeleton.SetToSetupPose();
        go.loop = true;
        go.AnimationName = "idle";
    }
}
