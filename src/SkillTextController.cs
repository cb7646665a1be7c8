/*
 * A singleton UI component that shows or hides a skill's title, dialog and a line. Awake registers
 * the instance and OnDestroy clears it.
 */
using UnityEngine;

public class SkillTextController : MonoBehaviour
{
    private static SkillTextController instance;
    public static SkillTextController Instance
    {
        get { return instance; }
    }


    public Transform Title;
    public Transform Content;
    public Transform Line;

    private bool isPlaying;

    private void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Play(int skillid,string index="")
    {
		
		// Skill data is looked up at ten times the given id, so skill 7 reads entry 70. If that
		// entry is missing, nothing is shown.
		SkillData data = SkillData.create(skillid * 10);
        if (data == null) {
            return;
        }
		
        Util.Text(Title, data.skill_name);
        // A non-empty index is appended as "_index" to the dialog text before it is displayed.
        Util.Text(Content, data.dialog + (!string.IsNullOrEmpty(index) ?  "_" + index : string.Empty));
        Util.SetActiveSafe(Title, true);
        Util.SetActiveSafe(Content, true);
        Util.SetActiveSafe(Line, true);
    }
    public void Stop()
    {
        Util.SetActiveSafe(Title, false);
        Util.SetActiveSafe(Content, false);
        Util.SetActiveSafe(Line, false);
    }
    void OnDestroy()
    {
        instance = null;
    }
}
