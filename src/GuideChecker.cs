/*
 * Keeps guide records that pair a guide type's string name with an id: Init swaps in the list, Get
 * returns the id or -1 when absent, and Set updates an entry or appends one.
 */
using UnityEngine;
using System.Collections.Generic;
using CommandDataObjects;

public class GuideChecker  : HelixSingleton<GuideChecker> 
{
	List<GuideOne> guideids = new List<GuideOne>();


	public void Init(List<GuideOne> list)
	{
		guideids = list;
	}

	public int Get(GuideType type)
	{
		GuideOne one = guideids.Find(one1=>one1.guidetype == StringEnum.Name(type));
		return one != null? one.guideid:-1;
	}

	public void Set(GuideType type,int id)
	{
		GuideOne one = guideids.Find(one1 => one1.guidetype == StringEnum.Name(type));
		if(one != null)
		{
			one.guideid = id;
		}
		else
		{
			one = new GuideOne();
			one.guidetype = StringEnum.Name(type);
			one.guideid = id;
			guideids.Add(one);
		}
	}
}
