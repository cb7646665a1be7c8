/*
 * Persistent MonoBehaviour singleton, created on first access, that runs guide-save requests as
 * coroutines for the plain GuideManager class.
 */
using UnityEngine;

public class GuideListener : MonoBehaviour
{
	private static GuideListener instance;

	public static GuideListener Instance
	{
		get
		{
			if (instance == null)
			{
				var obj = new GameObject("guide_listener");
				instance = obj.AddComponent<GuideListener>();
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	// Update is called once per frame
	void Update()
	{

	}



	public void DoSave(int id, GuideType type = GuideType.Main)
	{
		StartCoroutine(ServerCommand
						.create(CommandDataObjects.Command.GuideSave, ServerCommand.URLType.Game, ServerCommand.SendType.Get)
						.addPostValue("guideid", id)
						.addPostValue("guidetype", StringEnum.Name(type))
						.send<CommandDataObjects.GuideSaveResponce>((code, obj) =>
						{
							// Only a 0 reply records progress: the id goes to GuideChecker for the
							// type and also to guide_key_step, the key GuideManager.currentid
							// reads, for every type.
							if (code == 0)
							{
								HelixSingleton<GuideChecker>.Instance.Set(type, id);
								PlayerPrefs.SetInt("guide_key_step", id);
								Debug.Log("GUIDEID==========" + PlayerPrefs.GetInt("guide_key_step"));
							}

						}, null));
	}
}
