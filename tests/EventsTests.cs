using System.Linq;
using Xunit;

[Collection("engine")]
public class EventsTests
{
    const string Main = "UI Root/Camera/CityMainUIBase/MainUIPanel";
    const string Events = "UI Root/Camera/CityMainUIBase/UI_Events/";
    const string Rows = Events + "Scroll View/Grid/";
    const string Days = Events + "Patterns/HldPatternDaysTask/Scroll View/content/4_Grid_Task/";

    static int[] Listed => GameActivityFactory.Instance.gameActivities.Select(a => a.id).ToArray();

    /// <summary>Loading fetches the world's activities; player_alive's active flag fetches them all again, and the open list grows.</summary>
    [Fact]
    public void ListLoadsAndRefreshesOnActiveFlag()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            Assert.Equal(104, Listed.Last());
            Commands.Run("call " + Main + " OnHoliday");
            Assert.Contains("no object at", Commands.Run("show " + Rows + "bar(Clone)#3"));
            lock (w)
            {
                w.Actives.Add(new GameServer.ActiveInfo { id = 105, active_type = 1, active_order = 5, active_name = "HldPatternText", content = "Summer festival",
                    start_time = (int)GameServer.World.Now - 60, end_time = (int)GameServer.World.Now + 86400 });
                me.NotifyFlags.Add("active");
            }
            Commands.Run("wait 16");
            Assert.Equal(new[] { 104, 105 }, Listed.TakeLast(2));
            Commands.Run("click " + Rows + "bar(Clone)#3");
            Assert.Contains("2_contentLabel label=\"Summer festival\"", Commands.Run("show " + Events + "Patterns/HldPatternText"));
        });
    }

    /// <summary>The days-task entry: today's conditions with their progress from active_getconditionsum.</summary>
    [Fact]
    public void DaysTaskPaneShowsConditionProgress()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Rows + "bar(Clone)#2");
            string first = Commands.Run("show " + Days + "bar"), second = Commands.Run("show " + Days + "bar(Clone)");
            Assert.Contains("Label_1 label=\"登录3次\"", first);
            Assert.Contains("Label_2 label=\"3/3\"", first);
            Assert.Contains("Label_2 label=\"2/5\"", second);
        });
    }

    /// <summary>A reached condition is claimed: its gold is given and the row stamped; the unreached one only offers its screen.</summary>
    [Fact]
    public void ReachedConditionClaimedUnreachedNot()
    {
        VipTests.Play("tester01", false, (w, me) =>
        {
            int gold;
            lock (w) gold = me.Gold;
            Commands.Run("call " + Main + " OnHoliday");
            Commands.Run("click " + Rows + "bar(Clone)#2");
            Assert.Contains("label=\"前往\"", Commands.Run("show " + Days + "bar(Clone)/btn"));
            Commands.Run("click " + Days + "bar/btn");
            lock (w)
            {
                Assert.Equal(gold + 1000, me.Gold);
                Assert.Equal("{\"day1\":{\"condition1\":1}}", me.ActiveAwards[104]);
            }
            Assert.Contains("GameObject", Commands.Run("show " + Days + "bar"));
            Assert.Contains("is not active", Commands.Run("show " + Days + "bar/btn"));
        });
    }
}
