/*
 * Builds a guild ranking activity panel from a LieMoWangZhe activity: the description text, the
 * remaining count, the player's own guild rank with its reward tier, and a scrolling list of guild
 * ranks. An info button on the player's row opens a popup that lists every reward tier and
 * highlights the player's own rewards. Both views look up a tier by scanning
 * GuildBossRankReward.items for the first entry whose min is at least the rank. Both get the
 * tier's prizes from the activity task at that tier's lv. The rank and tier rows are filled lazily
 * through MyWrapContent item callbacks.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;

public class HldPatternDemonHunter : HldPattern
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Repositioning runs only after the content is filled, so the layout reflects the new data.
    /// </summary>
    public override void Show(GameActivity gameActivity, bool rePos = false)
    {
        updateGuildAvt(gameActivity, rePos);
        if (rePos) { Reposition(); }
    }

    public override void Reposition()
    {
    }

    void updateGuildAvt(GameActivity one, bool repos = false)
    {
        // The cast throws unless the activity passed in is a LieMoWangZhe.
        var realOne = (LieMoWangZhe)one;
        var trans = this.transform;
        var panelTs = trans;
        if (panelTs == null) { return; }

        // The time line is wrapped in a colour tag and separated from the description by a blank
        // line.
        Util.Text(panelTs.Find("content_panel/content"), "[3F260EFF]" + one.GetTimeContent() + "[-]\n\n" + StrUtil.GetText(realOne.content));

        // Fills one rank row: the top three ranks show a medal sprite and hide the number label,
        // and any other rank shows the number. For example, rank 2 gets sprite "2nd" and rank 7
        // gets the label "7".
        Action<int, string, string, Transform> udpateRank = (rank, name, score, itemTs) =>
        {
            Util.Text(itemTs.Find("name"), name);
            Util.Text(itemTs.Find("score"), score);
            var rankLbTs = itemTs.Find("rank_lb");
            var rankSpTs = itemTs.Find("rank_sp");
            var isTop = rank <= 3;
            Util.SetActiveSafe(rankLbTs, !isTop);
            Util.SetActiveSafe(rankSpTs, isTop);
            if (isTop)
            {
                Util.SpriteName(rankSpTs, rank2Sp(rank));
            }
            else
            {
                Util.Text(rankLbTs, rank);
            }
        };

        Util.Text(panelTs.Find("leftcount"), realOne.GetLeftCount());

        // myRank is captured by the click handler below, so the popup shows the rank from when the
        // panel was last filled.
        int myRank = realOne.myIndex;
        var playerRankTs = panelTs.Find("rank/player_rank");
        if (playerRankTs != null)
        {
            Util.OnClick(playerRankTs.Find("i_btn"), go =>
            {
                updateSeasonAward(myRank, realOne);
            }, false);
            udpateRank(myRank, realOne.GetGuildName(), realOne.myRank.score, playerRankTs);

            GuildBossRankReward reward = null;
            // The first entry in the dictionary's enumeration order with min at or above the rank
            // wins. With myRank 5, a tier whose min is 10 is taken if no earlier entry has min 5
            // or more.
            foreach (var pair in GuildBossRankReward.items)
            {
                if (pair.Value.min >= myRank)
                {
                    reward = pair.Value;
                    break;
                }
            }

            // The award strip stays hidden when the player has no positive rank, although it is
            // still filled if a tier matched.
            Util.SetActiveSafe(panelTs.Find("awards"), myRank > 0);
            if (reward != null)
            {
                // Only four award slots exist; extra rewards beyond the fourth are not shown, and
                // unused slots are hidden.
                for (var index = 0; index < 4; ++index)
                {
                    var itemTs = panelTs.Find("awards/items/item (" + index + ")");
                    var awards = ((AvtCondition)realOne.getTask(reward.lv, 0)).award.getRewards();
                    if (index < awards.Count)
                    {
                        Util.updateAwardBox(itemTs, awards[index], string.Empty, true);
                        Util.SetActiveSafe(itemTs, true);
                    }
                    else
                    {
                        Util.SetActiveSafe(itemTs, false);
                    }
                }
            }
        }

        var wrapContent = Util.GetComponetSafe<MyWrapContent>(panelTs.Find("rank/ScrollView_rank/WrapContent"));
        if (wrapContent == null) { return; }

        List<GuildRankInfo> ranksData = realOne.GetRanks();
        // The list is sized to the rank count before the callback is set; UpdateAllItem then fills
        // the visible rows.
        wrapContent.ResetIndex(ranksData.Count, true);
        wrapContent.onInitializeItem = (go, wrapIndex, realIndex) =>
        {
            // Row positions map to data by negating realIndex: realIndex 0, -1, -2 give entries 0,
            // 1, 2 and ranks 1, 2, 3. Any index outside the list hides the row's children.
            var dataIndex = -realIndex;
            var itemTs = go.transform;
            if (dataIndex >= 0 && dataIndex < ranksData.Count)
            {
                NGUITools.SetActiveChildren(itemTs.gameObject, true);
                var info = ranksData[dataIndex];
                udpateRank(dataIndex + 1, info.guildName, info.score, itemTs);
            }
            else
            {
                NGUITools.SetActiveChildren(itemTs.gameObject, false);
            }
        };
        wrapContent.UpdateAllItem();
    }

    /// <summary>
    /// Opens the reward popup and fills the player's own tier plus one row per tier in
    /// GuildBossRankReward.items.
    /// </summary>
    void updateSeasonAward(int playerRank, GameActivity one)
    {
        var panel = this.transform.Find("Popup_GuildAward");
        var wrapContent = Util.GetComponetSafe<MyWrapContent>(Util.FindSafe(panel, "Scroll View/WrapContent"));
        Dictionary<int, GuildBossRankReward> awardItems = GuildBossRankReward.items;
        if (wrapContent == null || awardItems == null) { return; }

        panel.gameObject.SetActive(true);
        // Clicking the dark backdrop only hides the popup; its contents stay as filled.
        Util.OnClick(panel.Find("black"), go =>
        {
            panel.gameObject.SetActive(false);
        }, false);

        Func<GuildBossRankReward, List<List<int>>> parseToAward = (bonusData) =>
        {
            var result = new List<List<int>>();
            // A null tier yields an empty list, which makes updateAwardItems hide every box.
            if (bonusData == null) { return result; }
            result = ((AvtCondition)one.getTask(bonusData.lv, 0)).award.getRewards();
            return result;
        };

        // Shows the container and uses its children as award boxes in order, hiding any box beyond
        // the reward count.
        Action<Transform, List<List<int>>> updateAwardItems = (awardItemsTs, awards) =>
        {
            if (awardItemsTs == null) { return; }
            awardItemsTs.gameObject.SetActive(true);
            for (var n = 0; n < awardItemsTs.childCount; ++n)
            {
                var boxTs = awardItemsTs.GetChild(n);
                if (n < awards.Count)
                {
                    Util.updateAwardBox(boxTs, awards[n], string.Empty, true);
                    boxTs.gameObject.SetActive(true);
                }
                else
                {
                    boxTs.gameObject.SetActive(false);
                }
            }
        };

        var rewardTs = panel.Find("Reward");
        if (rewardTs == null) { return; }

        // A rank of 0 leaves the rank label empty instead of showing "0".
        Util.Text(rewardTs.Find("rank"), playerRank != 0 ? playerRank + string.Empty : string.Empty);

        GuildBossRankReward reward = null;
        foreach (var pair in awardItems)
        {
            if (pair.Value.min >= playerRank)
            {
                reward = pair.Value;
                break;
            }
        }

        // Player rewards are filled only for a positive rank, and the items container is hidden
        // otherwise.
        if (playerRank > 0)
        {
            updateAwardItems(rewardTs.Find("items"), parseToAward(reward));
        }
        Debug.Log("rank:" + playerRank);
        Util.SetActiveSafe(rewardTs.Find("items"), playerRank > 0);

        wrapContent.ResetIndex(awardItems.Count, true);
        wrapContent.onInitializeItem = (go, wrapIndex, realIndex) =>
        {
            GuildBossRankReward rowReward = null;
            // Rows look up the tier keyed by -realIndex + 1, so realIndex 0 shows tier 1. A row
            // with no matching key returns early and keeps whatever it showed before.
            if (!awardItems.TryGetValue(-realIndex + 1, out rowReward)) { return; }

            var rankSpTs = go.transform.Find("rankSp");
            var rankLbTs = go.transform.Find("n");
            var max = rowReward.max;
            var min = rowReward.min;
            var showSprite = false;
            // A single-rank tier below 4 gets a medal sprite, and any other single rank shows its
            // number. A range is printed as max, a bar and min on three lines, for example
            // "20\n|\n11".
            if (max == min)
            {
                if (max < 4)
                {
                    Util.SpriteName(rankSpTs, rank2Sp(max));
                    showSprite = true;
                }
                else
                {
                    Util.Text(rankLbTs, max);
                    showSprite = false;
                }
            }
            else
            {
                Util.Text(rankLbTs, max + "\n|\n" + min);
                showSprite = false;
            }
            Util.SetActiveSafe(rankSpTs, showSprite);
            Util.SetActiveSafe(rankLbTs, !showSprite);
            updateAwardItems(go.transform.Find("items"), parseToAward(rowReward));
        };
        wrapContent.UpdateAllItem();
    }

    /// <summary>
    /// Maps ranks 1 to 3 to medal sprite names; any other rank gives an empty name.
    /// </summary>
    string rank2Sp(int rank)
    {
        switch (rank)
        {
            case 1:
                return "1st";
            case 2:
                return "2nd";
            case 3:
                return "3rd";
            default:
                return string.Empty;
        }
    }
}
