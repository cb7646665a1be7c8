/*
 * Plays a visual-novel style scene as an ordered list of dialog ids held in contents. An InitAvg
 * or InitAvgForCard overload fills contents and calls refreshAVG. refreshAVG loads the Dialog at
 * index and redraws the background, emotions, characters, dialogue box, music and voice from it.
 * Next moves index forward once the typewriter has finished, which the coin object being active
 * signals, and after the last id it raises OnEndIntegrity or OnEnd or destroys the object.
 * isDrawAvg switches voice, music and teardown handling for the card-draw mode.
 */
using Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AVGManager : MonoBehaviour {

    public delegate void EventHandler();
    /// <summary>
    /// Raised when the scene ends or is skipped. With no subscribers, the manager destroys itself
    /// instead.
    /// </summary>
    public event EventHandler OnEnd;
    /// <summary>
    /// Checked before OnEnd at the natural end in Next. When it has subscribers, OnEnd is not
    /// raised there.
    /// </summary>
    public event EventHandler OnEndIntegrity;
    /// <summary>
    /// Set when any manager is enabled and cleared when one is disabled.
    /// </summary>
    public static bool IsPlaying = false;
    public GameObject bg, leftCharacter, middleCharacter, rightCharacter;
    public GameObject dialogue;
    public GameObject logPanel;
    public GameObject coin;
    public GameObject characterVoice;
    public GameObject BottomLeft;
    public GameObject TopRight;
    /// <summary>
    /// Ordered dialog ids. index points at the one currently on screen.
    /// </summary>
    List<int> contents = new List<int>();
    public int index = 0;
    int start,end;
    public bool isDrawAvg = false;
    Dialog mDialog = new Dialog();
    /// <summary>
    /// 刷新AVG内容
    /// </summary>
    void refreshAVG()
    {
        // Throws if index is outside contents, so an init overload must have added at least one id
        // first.
        int dialogID = contents[index];
        mDialog = Dialog.create(dialogID);
        if (mDialog != null)
        {
            UnityEngine.Debug.Log("end:" + end + ", index:" + index);
            // For this one id, the whole scene is replaced by the ToBeContinued prefab. Its start
            // tween enables the node button, and its end tween, or the lack of one, finishes
            // through Skip.
            if (dialogID == 58572)//特殊内容
            {
                Util.RemoveChildren(transform);
                GameObject ending = NGUITools.AddChild(gameObject, ResLoader.Load("ToBeContinued") as GameObject);
                ending.name = "ending";
                TweenAlpha End = ending.transform.Find("end").GetComponent<TweenAlpha>();
                TweenAlpha start = ending.transform.Find("start").GetComponent<TweenAlpha>();
                if (start != null)
                {
                    start.onFinished.Add(new EventDelegate(() =>
                     {
                         UIButton btn = Util.GetComponetSafe<UIButton>(ending.transform.Find("node"));
                         if (btn != null)
                         {
                             btn.enabled = true;
                         }
                     }));
                }
                if (End != null)
                {
                    End.onFinished.Add(new EventDelegate(() =>
                    {
                        UnityEngine.Debug.Log("to be continued");
                        Skip();
                    }));
                }
                else
                {
                    Skip();
                }
            }
            else
            {
                refreshBG();
                // clearEMO has to run before refreshCharacter, because refreshCharacter may attach
                // the new line's emotion.
                clearEMO();
                refreshCharacter();
                refreshDiaBox();
                refreshBGM();
                refreshVoice();
            }
        }
        else
        {
            UnityEngine.Debug.Log("no data info, index :" + index);
            // With no data, index moves back one step, so after Next's increment it points at the
            // previous entry again.
            index--;
        }
    }



    void refreshVoice()
    {
        string clip = string.Empty;
        // In card-draw mode with a second speaker, the clip comes from that speaker's avatar
        // prefix: avatar "105_b" plays LanguagePath/card/105. Otherwise the dialog's own voice
        // name is played from the story folder.
        if (isDrawAvg && Util.speakers(mDialog).Count > 1)
        {
            if(Util.speakers(mDialog)[1].avatar!=null)
            {
                string[] str = Util.speakers(mDialog)[1].avatar.Split('_');
                if(str.Length>0)
                {
                    clip = OptionSetting.LanguagePath + "/card/" + str[0];
                }
            }
        }
        else
        {
            clip = OptionSetting.LanguagePath + "/story/" + mDialog.voice;
        }
        AudioManager.Instance.playCharacterSound(clip, characterVoice, true);
        StartCoroutine(audioLate(characterVoice.GetComponent<AudioSource>()));
    }

    /// <summary>
    /// 刷新左下角人物
    /// </summary>
    void refreshCharacter()
    {
        // Slots follow speaker order: speaker 0 is left, 1 is middle and 2 is right. Each early
        // return leaves the later slots as they were for the previous line.
        if (Util.speakers(mDialog).Count < 1)
            return;
        AvgSpeaker speakerInfo = Util.speakers(mDialog)[0];
        // A speaker without a name empties its slot.
        if (speakerInfo.name == null)
        {
            NGUITools.DestroyChildren(leftCharacter.transform);
        }
        else
        {
            string[] str = speakerInfo.avatar.Split('_');
            if (str.Length > 0)
            {
                // The avatar prefix names both the prefab and the child object. The same character
                // is therefore reused with only its face changed, while a different prefix
                // replaces the slot's children.
                if (leftCharacter.transform.FindChild(str[0]))
                {
                    AVGCharacter character = leftCharacter.transform.FindChild(str[0]).GetComponent<AVGCharacter>();
                    if (character != null)
                    {
                        character.refeshFace(speakerInfo.avatar);
                    }
                }
                else
                {
                    
                    NGUITools.DestroyChildren(leftCharacter.transform);
                    GameObject go = null;
                    try
                    {
                        go = GameObject.Instantiate(ResLoader.Load("AVG/Character/" + str[0])) as GameObject;
                    }
                    catch (Exception)
                    {
                        // Any exception from loading or instantiating falls back to the 000
                        // character prefab. If that prefab is missing too, the slot stays empty.
                        UnityEngine.Object notExsit = ResLoader.Load("AVG/Character/000");
                        if (notExsit !=null)
                        {
                            go = GameObject.Instantiate(notExsit) as GameObject;
                        }
                    }
                    
                    if (go != null)
                    {
                        go.name = str[0];
                        go.transform.parent = leftCharacter.transform;
                        go.transform.localScale = new Vector3(1, 1, 1);
                        // This is the left slot's position. The middle and right slots use x = 0
                        // and x = -340 at the same height.
                        go.transform.localPosition = new Vector3(400, 360, 0);

                        AVGCharacter character = go.GetComponent<AVGCharacter>();
                        if (character != null)
                        {
                            character.refeshFace(speakerInfo.avatar);
                        }
                    }
                }
                
                AVGCharacter ccao = leftCharacter.GetComponentInChildren<AVGCharacter>();
                // who names the speaking slot as 1, 2 or 3. Only that character is lit and gets
                // the dialog's emotion, and the others in shown slots are dimmed.
                if (mDialog.who == 1)
                {
                    if (ccao != null)
                    {
                        ccao.IsTalking(true);
                        ccao.AddEMO(mDialog.emo);
                    }
                }else if (ccao!=null)
                {
                    ccao.IsTalking(false);
                    
                }
            }
        }

        if (Util.speakers(mDialog).Count < 2)
            return;
        AvgSpeaker speakerInfo2 = Util.speakers(mDialog)[1];
        if (speakerInfo2.name == null)
        {
            NGUITools.DestroyChildren(middleCharacter.transform);
        }
        else
        {
            string[] str = speakerInfo2.avatar.Split('_');
            if (str.Length > 0)
            {
                if (middleCharacter.transform.FindChild(str[0]))
                {
                    AVGCharacter character = middleCharacter.transform.FindChild(str[0]).GetComponent<AVGCharacter>();
                    if (character != null)
                    {
                        character.refeshFace(speakerInfo2.avatar);
                    }
                }
                else
                {
                    NGUITools.DestroyChildren(middleCharacter.transform);
                    GameObject go = null;
                    try
                    {
                        go = GameObject.Instantiate(ResLoader.Load("AVG/Character/" + str[0])) as GameObject;
                    }
                    catch (Exception)
                    {
                        UnityEngine.Object notExsit = ResLoader.Load("AVG/Character/000");
                        if (notExsit !=null)
                        {
                            go = GameObject.Instantiate(notExsit) as GameObject;
                        }
                        
                    }
                    if (go != null)
                    {
                        go.name = str[0];
                        go.transform.parent = middleCharacter.transform;
                        go.transform.localScale = new Vector3(1, 1, 1);
                        go.transform.localPosition = new Vector3(0, 360, 0);
                        AVGCharacter character = go.GetComponent<AVGCharacter>();
                        if (character != null)
                        {
                            character.refeshFace(speakerInfo2.avatar);
                        }
                    }
                }
                AVGCharacter ccao = middleCharacter.GetComponentInChildren<AVGCharacter>();
                if (mDialog.who == 2)
                {
                    if (ccao != null)
                    {
                        ccao.IsTalking(true);
                        ccao.AddEMO(mDialog.emo);
                    }
                }
                else if (ccao != null)
                {
                    ccao.IsTalking(false);
                }
            }
        }
        if (Util.speakers(mDialog).Count < 3)
            return;
        AvgSpeaker speakerInfo3 = Util.speakers(mDialog)[2];
        if (speakerInfo3.name == null)
        {
            NGUITools.DestroyChildren(rightCharacter.transform);
        }
        else
        {
            string[] str = speakerInfo3.avatar.Split('_');
            if (str.Length > 0)
            {
                if (rightCharacter.transform.FindChild(str[0]))
                {
                    AVGCharacter character = rightCharacter.transform.FindChild(str[0]).GetComponent<AVGCharacter>();
                    if (character  != null)
                    {
                        character.refeshFace(speakerInfo3.avatar);
                    }
                }
                else
                {
                    NGUITools.DestroyChildren(rightCharacter.transform);
                    GameObject go = null;
                    try
                    {
                        go = GameObject.Instantiate(ResLoader.Load("AVG/Character/" + str[0])) as GameObject;
                    }
                    catch (Exception)
                    {
                        UnityEngine.Object notExsit = ResLoader.Load("AVG/Character/000");
                        if (notExsit !=null)
                        {
                            go = GameObject.Instantiate(notExsit) as GameObject;
                        }
                        
                    }
                    
                    if (go != null)
                    {
                        go.name = str[0];
                        go.transform.parent = rightCharacter.transform;
                        go.transform.localScale = new Vector3(1, 1, 1);
                        go.transform.localPosition = new Vector3(-340, 360, 0);
                        AVGCharacter character = go.GetComponent<AVGCharacter>();
                        if (character != null)
                        {
                            character.refeshFace(speakerInfo3.avatar);
                        }
                    }
                }
                AVGCharacter ccao = rightCharacter.GetComponentInChildren<AVGCharacter>();
                if (mDialog.who == 3)
                {
                    if (ccao != null)
                    {
                        ccao.IsTalking(true);
                        ccao.AddEMO(mDialog.emo);
                    }
                }
                else if (ccao != null)
                {
                    ccao.IsTalking(false);
                }
            }
        }
        
    }

    /// <summary>
    /// 刷新对话框
    /// </summary>
    void refreshDiaBox()
    {
        AVGDialogueBOX avgDialog = dialogue.GetComponent<AVGDialogueBOX>();
        if (avgDialog == null)
            return;
        if (avgDialog != null)
        {
            string content = StrUtil.GetText(mDialog.content);
            // Substitutes the player's name for the ${playername} placeholder before the text is
            // shown and logged.
            if (content.Contains("${playername}"))
            {
                content = content.Replace("${playername}", PlayerData.Instance.name);
            }
            // Content.text must be set before WriteStart, which uses the current label text as its
            // typing target. The coin appears when typing completes, which lets Next advance.
            avgDialog.Content.text = content;
            avgDialog.WriteStart(() => {
                if (coin != null)
                {
                    coin.SetActive(true);
                }
            });
            // The name shown and logged follows who. Only the left speaker falls back to the
            // str_10251 text when it has no name.
            switch (mDialog.who)
            {
                case 1:
                    if (Util.speakers(mDialog).Count > 0)
                    {
                        avgDialog.Name.text = Util.speakers(mDialog)[0].name != null ? Util.speakers(mDialog)[0].name :StrUtil.GetText("str_10251");
                        logPanel.GetComponent<AVGLogController>().AddLog(index, Util.speakers(mDialog)[0].name, content);
                    }
                    break;
                case 2:
                    if (Util.speakers(mDialog).Count > 1)
                    {
                        avgDialog.Name.text = Util.speakers(mDialog)[1].name;
                        logPanel.GetComponent<AVGLogController>().AddLog(index, Util.speakers(mDialog)[1].name, content);
                    }
                    break;
                case 3:
                    if (Util.speakers(mDialog).Count > 2)
                    {
                        avgDialog.Name.text = Util.speakers(mDialog)[2].name;
                        logPanel.GetComponent<AVGLogController>().AddLog(index, Util.speakers(mDialog)[2].name, content);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Looks up the bg2 child on every access. Hide and UndoHide swap click handling between it and
    /// bg.
    /// </summary>
    public GameObject bg2
    {
        get
        {

            return transform.Find("bg2").gameObject;
        }
    }
    void refreshBG()
    {
        UITexture unityTexture = bg.GetComponent<UITexture>();
        
        // Reloads when there is no texture yet or its name differs from "bg" + id. A failed load
        // keeps the old image.
        if (unityTexture.mainTexture == null || unityTexture.mainTexture.name.CompareTo("bg" + mDialog.bg) != 0)
        {
            Texture tture = ResLoader.Load("AVG/Bg/bg" + mDialog.bg) as Texture;
            if (tture!=null)
            {
                unityTexture.mainTexture = tture;
            }
        }
		// Background id 0 keeps the texture loaded but makes it nearly transparent.
		bool a = mDialog.bg == 0;
        unityTexture.alpha = a ? 0.01f : 1f;

    }

      


    /// <summary>
    /// Disables the source and re-enables it after WaitForSeconds(0), which resumes on the next
    /// frame. A null source does nothing.
    /// </summary>
    IEnumerator audioLate(AudioSource au)
    {
        if (au != null)
        {
            au.enabled = false;
            yield return new WaitForSeconds(0);
            au.enabled = true;
        }
    }

    /// <summary>
    /// bgm "0" keeps the current music. If this object's own source has no clip, it also unmutes
    /// sources whose clip names MuteClip recorded and restores their volume from the settings. "1"
    /// stops this object's source. Any other value is a track name, replaced directly in a scene
    /// whose name contains Main and otherwise added under music/bgm/.
    /// </summary>
    void refreshBGM()
    {
        AudioSource bgm = gameObject.GetComponent<AudioSource>();
        if (mDialog.bgm != "0")
        {
            bgm = gameObject.GetComponent<AudioSource>();
            if (mDialog.bgm != "1")
            {
                UnityEngine.Debug.Log("BGM : "+mDialog.bgm);
                if (Application.loadedLevelName.Contains("Main"))
                {
                    AudioManager.Instance.replaceBgm(mDialog.bgm);
                }
                else
                {
                    AudioManager.Instance.AddBgm("music/bgm/" + mDialog.bgm);
                }
            }
            else
            {
                UnityEngine.Debug.Log("BGM STOP");
                if (bgm.isPlaying)
                {
                    bgm.Stop();
                }
            }
        }
        else
        {
            if (bgm.clip == null)
            {
                AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
                foreach (AudioSource t in sources)
                {
                    if (t.clip != null && cacheClip.Find(line => line == t.clip.name) != null)
                    {
                        if (t.mute)
                        {
                            t.mute = false;
                            t.volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.BgmAudio)?0: AudioManager.Instance.BgmVolume;
                        }
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Clears the emotion on the first AVGCharacter of each occupied slot.
    /// </summary>
    void clearEMO()
    {
        if (leftCharacter.transform.childCount > 0)
        {
            leftCharacter.GetComponentInChildren<AVGCharacter>().ClearEMO();
        }
        if (middleCharacter.transform.childCount > 0)
        {
            middleCharacter.GetComponentInChildren<AVGCharacter>().ClearEMO();
        }
        if (rightCharacter.transform.childCount > 0)
        {
            rightCharacter.GetComponentInChildren<AVGCharacter>().ClearEMO();
        }
    }

    /// <summary>
    /// Hands control to OnEnd subscribers, or destroys the manager immediately when there are none.
    /// </summary>
    void Skip()
    {
        if (OnEnd == null)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            OnEnd();
        }
    }

    List<string> cacheClip = new List<string>();
    /// <summary>
    /// Mutes every source holding a clip, except objects named CharacterVoice and sources playing
    /// this object's current clip. It records the names of the ones that were playing, so that
    /// refreshBGM's "0" branch can unmute them.
    /// </summary>
    private void MuteClip()
    {
        cacheClip = new List<string>();
        AudioSource audio = GetComponent<AudioSource>();
        string current = string.Empty;
        if (audio != null && audio.clip!=null)
        {
            current = GetComponent<AudioSource>().clip.name;
        }
        AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
        foreach (AudioSource t in sources)
        {
            if (t.clip!=null && t.name!="CharacterVoice" && t.clip.name != current)
            {
                if (t.isPlaying)
                {
                    cacheClip.Add(t.clip.name);
                }
                t.mute = true;
            }
        }
    }

    void OnEnable()
    {
        IsPlaying = true;
    }

    void OnDisable()
    {
        // In card-draw mode, music is handed back through playByScene. Otherwise the background
        // music is cleared unless an active MapPanel is present.
        IsPlaying = false;
		if(isDrawAvg)
		{
			AudioManager.Instance.playByScene(GScene.None);
			return;
		}

		MapPanel panel = GameObject.FindObjectOfType<MapPanel>();
		if(panel!=null && panel.gameObject.activeInHierarchy)
		{
			return;
		}
		AudioManager.Instance.replaceBgm(string.Empty);
    }

    void Start()
    {
        coin.SetActive(false);
    }

    void Update()
    {
        if (isDrawAvg)
        {
            AudioSource source = characterVoice.GetComponent<AudioSource>();
            if (source != null)
            {
                // In card-draw mode, this ducks background music to 0.1 every frame while the
                // character voice plays, and restores BgmVolume otherwise.
                float volume = source.isPlaying ? 0.1f : AudioManager.Instance.BgmVolume;
                AudioManager.Instance.setBGMVolume(volume);
            }
        }
    }

    void Awake()
    {
        AudioSource bgm = gameObject.GetComponent<AudioSource>();
        // Pauses this object's own AudioSource when the manager is created.
        bgm.Pause();
    }

    /// <summary>
    /// The reverse of Hide: clicks go back to bg, and the Bottom, BottomLeft, TopRight/skip and
    /// TopLeft groups reappear.
    /// </summary>
    public void UndoHide()
    {
        bg.GetComponent<BoxCollider>().enabled = true;
        bg2.GetComponent<BoxCollider>().enabled = false;
        bg2.SetActive(false);
        Util.SetActiveSafe(transform.Find("Bottom"), true);
        Util.SetActiveSafe(transform.Find("BottomLeft"), true);
        Util.SetActiveSafe(transform.Find("TopRight/skip"), true);
        Util.SetActiveSafe(transform.Find("TopLeft"), true);
    }

    /// <summary>
    /// Moves click handling to bg2 and hides the scene's control groups, for example while the log
    /// panel is open.
    /// </summary>
    public void Hide()
    {
        bg.GetComponent<BoxCollider>().enabled = false;
        bg2.GetComponent<BoxCollider>().enabled = true;
        bg2.SetActive(true);
        Util.SetActiveSafe(transform.Find("Bottom"), false);
        Util.SetActiveSafe(transform.Find("BottomLeft"), false);
        Util.SetActiveSafe(transform.Find("TopRight/skip"), false);
        Util.SetActiveSafe(transform.Find("TopLeft"), false);
    }

    void Next()
    {
        // Input is ignored while the ToBeContinued ending is on screen.
        if (transform.Find("ending") != null)
            return;
        try
        {
            // coin becomes active when the current line finishes typing. So a tap during typing
            // completes the text, and the next tap advances.
            if (coin.activeSelf)
            {
                // At the last id, OnEndIntegrity takes precedence. Otherwise OnEnd is raised, or
                // the manager destroys itself when OnEnd has no subscribers.
                if (index == contents.Count - 1)
                {
                    UnityEngine.Debug.Log("完");
                    if (OnEndIntegrity != null)
                    {
                        OnEndIntegrity();
                    }else if (OnEnd == null)
                    {
                        DestroyImmediate(gameObject);
                    }
                    else
                    {
                        OnEnd();
                    }
                    return;
                }
                index++;
                refreshAVG();
                // Hidden after the refresh so that the new line must finish typing before the next
                // advance.
                coin.SetActive(false);
            }
            else
            {
                dialogue.GetComponent<AVGDialogueBOX>().WriteFinish(() => {
                    coin.SetActive(true);
                });
            }
        }
        catch (Exception e)
        {
            // Any exception while advancing is logged rather than passed up.
            Util.writeLog(e);
        }
    }

    /// <summary>
    /// Appends the inclusive range: (3, 5) adds 3, 4 and 5, and s greater than e adds nothing.
    /// </summary>
    void insertContent(int s,int e)
    {
        for (int i = s; i <= e; i++)
        {
            contents.Add(i);
        }
    }


    /// <summary>
    /// Reads start/end pairs and ignores a trailing unpaired entry. ["10","12","20","20"] yields
    /// 10, 11, 12, 20. Ids are appended to any already in contents, and int.Parse throws on
    /// non-numeric text.
    /// </summary>
    public void InitAvg(string[] list)
    {
        index = 0;
        for (int i = 0; i < list.Length - 1; i += 2)
        {
            insertContent(int.Parse(list[i]), int.Parse(list[i + 1]));
        }
        refreshAVG();
    }

    /// <summary>
    /// Uses the same pairing as the string version, for an int list.
    /// </summary>
    public void InitAvg(List<int> list)
    {
        index = 0;
        for (int i = 0; i < list.Count - 1; i += 2)
        {
            insertContent(list[i], list[i + 1]);
        }
        refreshAVG();
    }

    /// <summary>
    /// With the defaults, only dialog 1 is played.
    /// </summary>
    public void InitAvg(int s=1, int e = 1)
    {
        insertContent(s, e);
        index = 0;
        refreshAVG();
    }

    /// <summary>
    /// Splits the list at the first occurrence of interval. In each part, entries are read as
    /// start/end pairs, except that an entry equal to interval is added alone, and so is a trailing
    /// single entry. For example, [1, 3, 50, 7, 9] with interval 50 gives 1, 2, 3, 50, 7, 8, 9.
    /// </summary>
    public void InitAvg(List<int> list,int interval)
    {
        index = 0;

        List<int> avg1 = new List<int>();
        List<int> avg2 = new List<int>();
        int spiltIndex = list.FindIndex(l => l == interval);
        if (spiltIndex >= 0)
        {
            avg1 = list.GetRange(0, spiltIndex);
            avg2 = list.GetRange(spiltIndex, list.Count - spiltIndex);
        }
        else
        {
            avg1 = list.GetRange(0, list.Count);
            
        }
        Action<List<int>> generateA = (avgList) =>
        {
            for (int i = 0; i < avgList.Count; i++)
            {
                int currentStart = avgList[i];
                int currentEnd = avgList[i];
                if (i + 1 < avgList.Count)
                {
                    if (currentStart != interval)
                    {
                        currentEnd = avgList[i + 1];
                        ++i;
                    }
                    
                }
                for (int j = currentStart; j <= currentEnd; j++)
                {
                    contents.Add(j);
                }
            }
        };

        generateA(avg1);
        if (avg2.Count > 0)
        {
            generateA(avg2);
        }

        refreshAVG();
    }

    /// <summary>
    /// Card-draw mode: replaces contents with the single id s and sets isDrawAvg, which changes
    /// voice choice, music ducking and teardown.
    /// </summary>
    public void InitAvgForCard(int s = 1)
    {
        isDrawAvg = true;
        contents = new List<int>();
        insertContent(s, s);
        index = 0;
        refreshAVG();
    }

    public void InitAvgForCard(List<int> list)
    {
        isDrawAvg = true;
        // Keeps the caller's list object itself, so later changes to that list affect playback.
        contents = list;
        index = 0;
        refreshAVG();
    }

    public void WriterOver()
    {

    }
}
