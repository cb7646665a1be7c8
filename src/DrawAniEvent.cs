/*
 * Animation-event hooks that forward the draw animation's start and end; AniOver passes false and
 * any Guider found under the parent.
 */
using UnityEngine;

public class DrawAniEvent : MonoBehaviour {
	/// <summary>
	/// 开始动画，由动画事件播放
	/// </summary>
	public void AniStart()
	{		
        EventMgr.Ins.DoEvent(EvtType.Draw_AniStart);
	}

	/// <summary>
	/// 结束动画
	/// </summary>
	public void AniOver()
   {   
        EventMgr.Ins.DoEvent(EvtType.Draw_AniOver, false, this.transform.parent.GetComponentInChildren<Guider>());
   }
}
