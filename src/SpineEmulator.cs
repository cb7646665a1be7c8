/*
 * Plays frame-based animations as counters driven by update calls, with per-frame events instead
 * of images. create() loads a JSON table of templates once into the static spines cache and
 * returns a fresh emulator with copied actions for one id. play() cancels the current sequence and
 * queues animations from actions. update(frame) then advances only the head of sequence, so
 * animations play one after another. Each SpineAnimation counts two update calls per frame and
 * raises onEvent at listed frames, then onFinish and onEnd once when done. cancel() raises onEnd
 * for unfinished animations and clears the queue.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 用事件模拟序列帧动画。
/// 
/// 1. 每个动作放到字典表里
/// 2. 为动画加事件
/// 3. 逻辑层通过时间变化取到当前动画对象
/// 4. 获取当前动作显示哪一帧的图片
/// 5. 显示出来
/// </summary>
public class SpineEmulator
{
    /// <summary>
    /// 序列帧动作。1对1播放固定帧频率。
    /// </summary>
    public class SpineAnimation
    {
        /// <summary>
        /// duration becomes frames. Each frame lasts two update calls, so duration 3 finishes after
        /// six updates.
        /// </summary>
        public SpineAnimation(string name, int duration)
        {
            this.name   = name;
            frames      = duration;
            
        }

        public SpineAnimation()
        {        
        }

        /// <summary>
        /// Every callback gets the animation's name, so one handler can serve several animations.
        /// </summary>
        public delegate void AnimationEvent(string name);
        
        public string name;                  // 动画的名字
        public List<int> events;             // 动画的事件

        public int frames;                  // 总共播放帧数
        
        /// <summary>
        /// play() on the emulator overwrites this with the emulator's own id.
        /// </summary>
        public int id;                                          // 播放本动画的ID号
        
        [JsonIgnore]                                            
        public AnimationEvent onEvent;                          // 哪些动画帧必须通知观察这
        [JsonIgnore]                                            
        public AnimationEvent onFinish;                         // 动画播放完成
        [JsonIgnore]                                            
        public AnimationEvent onEnd;                            // 本动画播放完成，|cancel()|会触发此事件

        #region 开放的方法.

        /// <summary>
        /// The events list is created on first use, and a frame already listed is not added again.
        /// </summary>
        public void addEvent(int frame)
        {
            if(events == null)
            {
                events = new List<int>();            
            }

            if(!events.Contains(frame))
            {
                events.Add(frame);
            }
        }

        #endregion

        #region 内部状态.

        [JsonIgnore]
        public int current{get; private set;}              // 当前帧品

        [JsonIgnore]
        public bool finished
        {
            // Counts in half-frames. For example, frames = 3 finishes once current reaches 6.
            get{return current >= frames * 2;}
        }

        #endregion

        #region 处理动画状态.

        public void play()
        {
            current = 0;
        }

        // 1:1播放动画。
        public void update(int frame)
        {
            // The counter advances before the checks. An event at frame k fires on the update
            // where current becomes 2k, so frame 2 fires on the fourth update.
            current += 1;

            // 发布事件.
            if(current % 2 == 0 && onEvent != null && events != null && events.Contains(current / 2))
            {
                onEvent(name);
            }

            // 播放结束事件.
            if(finished && onFinish != null)
            {
                onFinish(name);
                // Both end callbacks are cleared after firing. Further update calls past the end
                // do not raise them again.
                onFinish = null;
            }

		    // 播放结束事件，不管自动和手动停止，都会触发.
            if(finished && onEnd != null)
            {
                onEnd(name);
                onEnd = null;
            }
        }

        // 取消动画.
        public void cancel()
        {
            if(onEnd != null)
            {
                // Jumping to frames * 2 marks the animation finished. Only onEnd is raised, never
                // onFinish. If onEnd is null, cancel leaves current unchanged.
                current = frames * 2;  
                onEnd(name);
                onEnd = null;
            }
        }

        public void reset()
        {
            current = 0;
            

        }
        #endregion

    }
    
    #region 动作相关.
    
    public Dictionary<string, SpineAnimation> actions;                      // 动作动画列表.

    public bool contains(string name)
    {
        return true;
    }

    /// <summary>
    /// 添加动作/.
    /// </summary>
    public void addAction(SpineAnimation action)
    {
        if(action != null)
        {
            // Goes through the indexer, so a null action is ignored and a repeated name throws.
            this[action.name] = action;
        }
    }

    


    public SpineAnimation this[string name]
    {
        get
        {
            // An unknown name, or no actions loaded at all, yields null rather than an exception.
            return actions == null || !actions.ContainsKey(name) ? null : actions[name];
        }
        set
        {
            if(value == null)
            {
                return;
            }

            if(actions == null)
            {
                actions = new Dictionary<string, SpineAnimation>();
            }

            // Dictionary.Add throws ArgumentException for a name already present, so each action
            // name must be unique.
            actions.Add(value.name, value);
        }
    }


    #endregion

    // 动作序列.
    [JsonIgnore]
    public List<SpineAnimation> sequence = new List<SpineAnimation>();
    [JsonIgnore]
    private int current = -1;

    // 取消当前动画.
    public void cancel()
    {
        if(sequence.Count > 0)
        {
            // 动画复位.
            Array.ForEach(sequence.ToArray(), a => 
            {
                if(!a.finished)
                {
                    a.cancel();
                }
            });
        }

        sequence.Clear();
    }

    public void cancelEvents()
    {
        if(sequence.Count > 0)
        {
            // Detaches every callback but leaves sequence in place, so the animations keep playing
            // silently.
            sequence.ForEach(a => a.onEnd = a.onEvent = a.onFinish = null);
        }
    }

    #region 添加序列干完那个一个.

    // 添加一个动作到序列.
    public void play(string name, SpineAnimation.AnimationEvent onEvent, SpineAnimation.AnimationEvent onFinish, SpineAnimation.AnimationEvent onEnd)
    {
        // Cancelling first raises the old sequence's onEnd before its callbacks are overwritten.
        // The animation objects come straight from actions and are shared between plays, so
        // replaying one replaces its callbacks.
        cancel();
        SpineAnimation a = actions == null || !actions.ContainsKey(name) ? null : actions[name];
        if( a != null)
        {
            a.id = id;
            a.onEvent  = onEvent;               
            a.onFinish = onFinish;
            a.onEnd    = onEnd;
            a.play();
            sequence.Add(a);
        }
    }
    
    // 收到添加一个序列，依次播放.
    public void play(List<string> names, SpineAnimation.AnimationEvent onEvent, SpineAnimation.AnimationEvent onFinish = null, SpineAnimation.AnimationEvent onEnd = null)
    {
        cancel();
        // Names missing from actions are skipped silently. All queued animations share the same
        // three callbacks.
        names.ForEach(n => 
        {
            if(actions != null && actions.ContainsKey(n))
            {
                SpineAnimation a = actions[n];
                a.id = id;
                a.onEvent  = onEvent;
                a.onFinish = onFinish;
                a.onEnd    = onEnd;
                // Every queued animation restarts at zero, but only the head advances until it is
                // removed.
                a.reset();
                sequence.Add(a);
            }
        });

        if(sequence.Count > 0)
        {
           sequence[0].play();
        }
    }

    #endregion

    /// <summary>
    /// 每帧更新动作序列.
    /// </summary>
    public void update(int frame)
    {
        
        // 1.查看当前帧和下一帧的差值，判断当前动作是否播放完毕。

        {
            
            // 1.1.如果播放完毕，置为播放下一个动作。
            // 1.2.更新当前动作。
            if(current != frame && sequence != null && sequence.Count > 0)
            {
                // Only the head advances. The next animation starts counting on the following call
                // with a new frame value.
                SpineAnimation a = sequence[0];
                a.update(frame);
                if(a.finished)
                {
                    sequence.Remove(a);
                    // Reset after removal means a name listed twice plays twice. Remove takes the
                    // first occurrence, the head, and the same object left behind starts again
                    // from zero.
                    a.reset();
                }
            }
        }        
        
        // Remembering the frame makes a repeated call with the same value a no-op. The initial -1
        // lets the first call with any other frame advance.
        current = frame;


    }



    #region 加载动作.

    /// <summary>
    /// 动作基础数据.
    /// </summary>
    public int id;

    /// <summary>
    /// 动作基础数据.
    /// </summary>
    public static Dictionary<int, SpineEmulator> spines;

    /// <summary>
    /// 克隆动画.
    /// </summary>
    public static SpineEmulator create(int id)
    {
        // 加载总数据.
        if(spines == null)
        {
            // Any load or parse failure is logged, leaving spines null, and the lookup below
            // then finds no data.
            try
            {
                string    s             = string.Empty;
                // A file in persistent storage takes precedence over the bundled resource loaded
                // through ResLoader.
                string    persistentpath = Application.persistentDataPath + "/new_data/spine_events.json.txt";
                if (File.Exists(persistentpath))
                {
                    s = File.ReadAllText(persistentpath);
                }
                else
                {
                    s = (ResLoader.Load("new_data/spine_events.json") as TextAsset).text;
                }
                if (s != null && s.Length > 0)
                {
                    spines = new Dictionary<int, SpineEmulator>();
                    spines = JsonConvert.DeserializeObject<Dictionary<int, SpineEmulator>>(s);
                }            
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }
        }

        // 新建防止公用.
        SpineEmulator origin = spines != null && spines.ContainsKey(id) ? spines[id] : null;
        // An id missing from the table still yields an emulator, with null actions and that id.
        // Its play calls then queue nothing.
        SpineEmulator self   = new SpineEmulator();
        if(origin != null && origin.actions != null)
        {
            self.actions = new Dictionary<string, SpineAnimation>();
            foreach(var pair in origin.actions)
            {
                SpineAnimation origina = pair.Value;
                SpineAnimation action  = new SpineAnimation(origina.name, origina.frames);
                // The events list is copied, so addEvent on a clone leaves the cached template
                // unchanged. Callbacks and playback state start empty.
                action.events = new List<int>();
                if(origina.events != null)
                {
                    origina.events.ForEach(e => action.events.Add(e));
                }

                self.actions.Add(action.name, action);
            }
        }

        self.id = id;
        return self;
    }

    #endregion
}
