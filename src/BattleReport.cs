/*
 * Serializable record of one battle, used to compare runs: hero ids, target, helper, timed player
 * actions and surviving hero ids. s and e are excluded from JSON, so report serializes only h, t,
 * a, helper and l. isSame compares actions and results pair by pair, and testReport loads a report
 * from test.json once and caches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO;

public class BattleReport
{
	public List<int> h;						        // HERO
	public string t;						        // TARGET
	public List<Action> a;			                // ACTION
    public int helper;                              //helper
    
	[JsonIgnore]
	private int s;							        // BATTLE START
	[JsonIgnore]
	private int e;							        // BATTLE END

	public List<int> l;						        // RESULT

	/// <summary>
	/// A null hero list leaves h empty; otherwise ids keep the list's order.
	/// </summary>
	public BattleReport(List<HeroCard> heroes, string target, int helper)
	{
		a = new List<Action>();
		h = new List<int>();
		l = new List<int>();

		t = target;
        this.helper = helper;
        if (heroes != null)
        {
            heroes.ForEach(hero =>
            {
                h.Add(hero.ID);
            });
        }
	}

	public void battleStart(int time)
	{
		s = time;
	}

	/// <summary>
	/// Appends the ids of the remaining heroes to l, in list order.
	/// </summary>
	public void battleEnd(int time, List<HeroController> heroesLeft)
	{
		heroesLeft.ForEach(h =>
		{
			l.Add(h.id);
		});
		e = time;
	}

	public void addPlayerAction(int frame, int hero, Action.Type type)
	{
		a.Add(new Action(frame, hero, type));
	}

	public bool isSame(BattleReport report)
	{
		// Counts are checked first so that indexing report.a and report.l stays in range. h, t and
		// helper are not compared.
		if (a.Count != report.a.Count)
		{
			return false;
		}

		if (l.Count != report.l.Count)
		{
			return false;
		}

		int i = 0;
		bool actionsPass = true;
		// Pairs are compared in order, and checking stops at the first mismatch.
		a.ForEach(action =>
		{
			if (actionsPass)
			{
				Action a2 = report.a[i];
				actionsPass = action.isSame(a2);
			}
			i++;
		});

		i = 0;
		bool resultPass = true;
		l.ForEach(id =>
		{
			if (resultPass)
			{
				int result2 = report.l[i];
				resultPass = id == result2;
			}
			i++;
		});

		return actionsPass && resultPass;
	}

	[JsonIgnore]
	public string report
	{
		get
		{
			return JsonConvert.SerializeObject(this);
		}
	}

	[JsonIgnore] private static BattleReport _testReport;
    [JsonIgnore]
	public static BattleReport testReport
	{
		get
		{
			if (_testReport == null)
			{
                // test.json is resolved against the working directory on first access, and the
                // result is cached from then on.
                string json = File.ReadAllText("test.json");
                BattleSceneController.VerifyBattleData data = JsonConvert.DeserializeObject<BattleSceneController.VerifyBattleData>(json);

				_testReport = data.r;
			}
			return _testReport;
		}
	}

	/// <summary>
	/// Two actions are equal only when frame, hero id and type all match.
	/// </summary>
	public class Action
	{
		public readonly int f;						// FRAME
		public readonly int h;						// HERO ID
		public readonly Type t;						// TYPE

		public Action(int f, int h, Type t)
		{
			this.f = f;
			this.h = h;
			this.t = t;
		}

		public bool isSame(Action a)
		{
			return f == a.f && h == a.h && t == a.t;
		}

		public enum Type
		{
			CastSkill,
			SwitchLeftBond,
			SwitchRightBond,
			Back,
		}
	}
}
