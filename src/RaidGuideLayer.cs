/*
 * Shows a paged raid guide. create finds or spawns the single "yindao_raid" object under a parent
 * and calls Reload with a guide type. Reload fills steps from the Guide config's id range, resets
 * to the first page and wires the back, left and right buttons. Play then draws the current step's
 * text, background texture and arrow position and angle.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 团队副本引导
/// </summary>
public class RaidGuideLayer : MonoBehaviour
{
	/// 显示引导
	public static void create(int type, GameObject parent)
	{
		if(parent==null){
			return;
		}
		
		// The scene-wide search by name reuses an existing guide rather than adding a second one.
		// Reapplying the fixed name keeps later searches working.
		GameObject cache = GameObject.Find("yindao_raid");
		if (cache==null) {
			cache = NGUITools.AddChild(parent, ResLoader.Load<GameObject>("yindao_raid"));
		}
		cache.name = "yindao_raid";
		
		RaidGuideLayer script = cache.GetComponent<RaidGuideLayer>();
		if (script==null) {
			script = cache.AddComponent<RaidGuideLayer>();
		}
		
		if (script!=null) {
			script.Reload(type);
		}
	}

	/// 页签数据
	public class Step
	{
		public string pic;
		public string content;
		public float x;
		public float y;
		public float arrowAngle;
		
		public Step(string bg, string str, float px, float py, float pa)
		{
			pic = bg;
			content = str;
			x = px;
			y = py;
			arrowAngle = pa;
		}
	}

	int index = 0;
	List<Data.Guide> steps = new List<Data.Guide>();

	void Start()
	{

	}

	/// 通过配置加载数据
	void SetData(Data.Guide guide)
	{
		if (guide == null)
			return;

		steps.Clear();
		int min = guide.start_info;
		int max = guide.end_info;
		// The range is inclusive: start_info 5 and end_info 7 load ids "5", "6" and "7". An id the
		// config cannot create is skipped.
		for (int i=min;i<=max;i++)
		{
			Data.Guide element = Data.Guide.create(i.ToString());

			if (element != null)
				steps.Add(element);
		}
	}

	/// 读取引导内容
	public void Reload(int type)
	{
		if (Data.Guide.items == null)
			Data.Guide.create(string.Empty);
		steps.Clear();
		index = 0;
		// Any type other than 1 or 2 leaves steps empty, so Play returns at once and the arrow
		// buttons do nothing.
		if (type == 1) SetData(Data.Guide.create("raid_boss"));
		if (type == 2) SetData(Data.Guide.create("raid_pvp"));
		Play();
		Util.OnClick(back, delegate(GameObject go)
		{
			OnBack();
		}, false);
		Util.OnClick(left, delegate(GameObject go)
		{
			if (steps.Count == 0)
				return;
			if (index == 0)
				return;
			index--;
			Play();

		}, false);
		Util.OnClick(right, delegate(GameObject go)
		{
			if (steps.Count == 0)
				return;
			// Together with the zero check on the left button, this keeps index within 0..Count-1.
			// For three steps, index moves only between 0 and 2.
			if (index == steps.Count - 1)
				return;
			index++;
			Play();

		}, false);
	}

	void OnBack()
	{
		GameObject.Destroy(gameObject);
	}

	/// 播放引导内容
	public void Play()
	{
		if (steps.Count == 0)
			return;
		if (index < 0 || index >= steps.Count)
			return;

		Data.Guide info = steps[index];

		// Each arrow button is hidden at its own end. With one step, both are hidden.
		Util.SetActiveSafe(right, !(index == steps.Count - 1));
		Util.SetActiveSafe(left, !(index == 0));
		Util.Text<string>(lab, StrUtil.GetText(info.text));
		Util.DoTexture(bg, "yindao/" + info.background, false, false);
		arrow.localPosition = new Vector3(1f * info.arrow_x, 1f * info.arrow_y, 0f);
		arrow.eulerAngles = new Vector3(0f, 0f, 1f * info.arrow_angle);
	}

	void Update()
	{

	}

	Transform back
	{
		get
		{
			// Each read does a fresh Find by child name, so renaming a child in the prefab makes
			// the property return null.
			return transform.Find("btnBack");
		}
	}

	Transform left
	{
		get
		{
			return transform.Find("btnLeft");
		}
	}

	Transform right
	{
		get
		{
			return transform.Find("btnRight");
		}
	}

	Transform bg
	{
		get
		{
			return transform.Find("Texture");
		}
	}

	

	Transform lab
	{
		get
		{
			return transform.Find("content");
		}
	}

	Transform arrow
	{
		get
		{
			return transform.Find("Arrow_yindao");
		}
	}
}
