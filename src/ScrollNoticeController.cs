/*
 * Plays a scrolling marquee of notices one at a time from a static queue shared across instances.
 * SetMarquee turns server marquee data into queue entries, either ordinary or timed broadcast, and
 * drops duplicate text. restart takes the next text from getContent and tweens the label leftward.
 * The reload coroutine restarts playback every 2 seconds while the label sits at x 0, and
 * broadcasts are gated by canPlaybc, which Update reopens every 20 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Data;
public class ScrollNoticeController : MonoBehaviour
{

    class NoticeOne
    {
        public string content;
        public int life;
        public int tm;
        public int isbc;
        public static NoticeOne create(string c, int l = 1, int t = 0)
        {
            NoticeOne notice = new NoticeOne();
            notice.content = c;
            notice.life = l;
            notice.tm = t;
            // A nonzero time marks a broadcast, so a broadcast string whose delay parses to 0
            // becomes an ordinary notice.
            notice.isbc = t == 0 ? 0 : 1;
            return notice;
        }
    }

    static ScrollNoticeController instance;

    //播放计时
    float t;
    //播报计时
    float bct;

    static List<NoticeOne> notices_bc = new List<NoticeOne>();
    /// <summary>
    /// Static, so queued notices survive the controller being replaced and are shared by whichever
    /// instance Awake stored last.
    /// </summary>
    static List<NoticeOne> notices = new List<NoticeOne>();

    public static ScrollNoticeController Instance
    {
        get
        {
            return instance;
        }
    }

    public Transform _label;
    public Transform _bg;
    public TweenPosition tween;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows the first queued notice or hides the marquee, then starts the periodic check.
    /// </summary>
    void Start()
    {
        tween.enabled = false;
        onNoticeFinished();
        StartCoroutine(reload());
    }
    IEnumerator reload()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            if (_label != null && _bg != null && notices != null)
            {
                // A label at x 0, as left by ResetNotice or by a restart that found nothing to
                // play, counts as idle. Queued notices are therefore picked up within about 2
                // seconds.
                if (_label.localPosition.x == 0)
                    restart();
            }
        }
    }


    bool canPlaybc = true;

    void Update()
    {
        if (_label == null || _bg == null || notices == null)
            return;

        t += Time.deltaTime;
        bct += Time.deltaTime;

        if (t >= 2)
        {
            t = 0;
        }

        // Every 20 seconds broadcasts may play again and are moved to the front in ascending time
        // order, with ordinary notices following them.
        if (bct >= 20)
        {
            bct = 0;
            canPlaybc = true;
            notices = notices.OrderByDescending(o => o.isbc).ThenBy(o => o.tm).ToList();
        }
    }


    public void restart()
    {

        // Resetting first means that an empty result still leaves the label at x 0, so reload can
        // retry.
        _label.localPosition = Vector3.zero;

        string content = getContent();

        if (string.IsNullOrEmpty(content))
            return;

        _label.Text(content);

        UILabel label = _label.GetComponent<UILabel>();

        float bgEndPositionX = 0;
        float speed = 150;

        if (label != null)
        {
            // The scroll distance is the printed text width plus 650. At a speed of 150 per
            // second, text 850 wide travels 1500 units in 10 seconds. Without a UILabel, both
            // distance and duration are 0.
            bgEndPositionX = label.printedSize.x + 650;
        }

        Util.SetActiveSafe(_bg, true);

        Util.SetActiveSafe(_label, true);

        tween.to = new Vector3(-1 * bgEndPositionX, 0, 0);
        tween.enabled = true;

        tween.duration = bgEndPositionX / speed;
        tween.ResetToBeginning();

    }

    public void onNoticeFinished()
    {
        if (_label == null || _bg == null)
            return;

        if (notices == null)
            return;

        // An empty queue hides the marquee instead of replaying anything.
        if (notices.Count == 0)
        {
            ResetNotice();
        }
        else
        {
            restart();
        }
    }


    public void ResetNotice()
    {
        if (_label == null || _bg == null || notices == null)
            return;

        notices.Clear();
        Util.SetActiveSafe(_bg, false);
        _label.transform.localPosition = Vector3.zero;
        Util.SetActiveSafe(_label, false);
    }

    public void SetNotice(string str)
    {

    }

    string getContent()
    {
        if (_label == null || _bg == null || notices == null)
            return string.Empty;

        if (notices.Count == 0)
        {
            return string.Empty;
        }

        string content = string.Empty;

        NoticeOne one = notices[0];

        content = one.content;

        // Ordinary notices are always consumed. A broadcast at the head plays only while canPlaybc
        // is set; otherwise it stays at the head and an empty string is returned, so nothing
        // behind it plays until Update reopens the window. Playing a broadcast restarts the 20
        // second count.
        if (one.isbc == 0)
        {
            notices.RemoveAt(0);
        }
        else
        {
            if (canPlaybc)
            {
                notices.RemoveAt(0);
                canPlaybc = false;
                bct = 0;
            }
            else
            {
                content = string.Empty;
            }
        }
        return content;
    }

    public void SetMarquee(MyMarquee quee)
    {

        if (quee == null)
            return;

        if (quee.act != null)
        {
            quee.act.ForEach((string one) =>
            {

                // Action entries are split on '|' as "pickur|name|itemId|cardId" or
                // "starup|name|cardId|star". Other tags, or fewer than 4 parts, produce no text,
                // and an unparsable number becomes 0.
                string[] actxxx = one.Split('|');

                if (actxxx != null && actxxx.Length >= 2)
                {

                    string name = string.Empty;
                    int card_id = 0;
                    int item_id = 0;
                    int start = 0;
                    string content = string.Empty;
                    Draw actDraw = null;
                    Card cardTemp = null;

                    switch (actxxx[0])
                    {
                        case "pickur":
                            if (actxxx.Length < 4)
                                break;
                            name = actxxx[1];
                            int.TryParse(actxxx[2], out item_id);
                            int.TryParse(actxxx[3], out card_id);
                            actDraw = Draw.items == null ? null : Draw.items[item_id];
                            cardTemp = Card.items == null ? null : Card.items[card_id];
                            if (actDraw != null && cardTemp != null)
                                content = StrUtil.GetText("str_10535", name, StrUtil.GetText(actDraw.name), StrUtil.GetText(cardTemp.card_name));

                            break;
                        case "starup":
                            if (actxxx.Length < 4)
                                break;
                            name = actxxx[1];
                            int.TryParse(actxxx[2], out card_id);
                            int.TryParse(actxxx[3], out start);
                            cardTemp = Card.items == null ? null : Card.items[card_id];
                            if (cardTemp != null)
                                content = StrUtil.GetText("str_10536", name, StrUtil.GetText(cardTemp.card_name), start);
                            break;
                    }

                    if (!string.IsNullOrEmpty(content))
                    {
                        // Duplicates are checked by final text against notices still queued, so a
                        // notice that has already played can be queued again by a later call.
                        if (!notices.Exists((NoticeOne o) =>
                        {
                            return o.content == content;
                        }))
                        {
                            notices.Add(NoticeOne.create(content));
                        }
                    }
                }

            });
        }

        if (!string.IsNullOrEmpty(quee.bc))
        {
            int _delay = 0;
            int _life = 1;
            string[] bcxxx = quee.bc.Split('|');

            // The broadcast string needs at least 3 parts: part 1 is the delay, part 2 is the
            // text, and part 0 is not read.
            if (bcxxx.Length >= 3)
            {
                int.TryParse(bcxxx[1], out _delay);

                string content = bcxxx[2];

                if (!string.IsNullOrEmpty(content))
                {
                    if (!notices.Exists((NoticeOne o) =>
                    {
                        return o.content == content;
                    }))
                    {
                        notices.Add(NoticeOne.create(content, _life, _delay));
                    }
                }
            }

        }
        else
        {
            // When the data carries no broadcast, any queued broadcasts are dropped.
            notices.RemoveAll((NoticeOne o) =>
            {
                return o.isbc == 1;
            });
        }

        // After an update, ordinary notices come first and broadcasts follow, each group ordered
        // by time; Update's 20 second step reverses which group leads.
        notices = notices.OrderBy(o => o.isbc).ThenBy(o => o.tm).ToList();

    }

}
