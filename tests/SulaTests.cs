using UnityEngine;
using GameServer;
using Xunit;

[Collection("engine")]
public class SulaTests
{
    const string Sula = TestGame.Base + "UI_SuLa/";
    const string Window = Sula + "ChallengeWindow/yellow_window/";

    /// <summary>sula_open → the first stage's window, the team picked (sula_formation), sula_fighting → the battle → sula_fightingresult:
    /// the stamina taken, gold and coins given, the stage opened for stationing and the next for fighting.</summary>
    [Fact]
    public void SulaStageIsFoughtWithThePickedTeam()
    {
        TestGame.Play("tester01", (w, me) =>
        {
            Commands.Run("call " + TestGame.Main + " OnSula");
            Commands.Run("wait 2");
            Assert.Contains("name label=\"挑战\"", Commands.Run("show " + Sula + "Maps/1/Stages/1"));
            Commands.Run("click " + Sula + "Maps/1/Stages/1");
            Commands.Run("click " + Window + "btn_4");
            foreach (var hero in new[] { "50401", "30501", "50602", "50102" }) Commands.Run("click " + Sula + "UI_Formation/Buttom/Container/Scroll View/WrapContent/" + hero);
            Commands.Run("call " + Sula + "UI_Formation HideSelf");
            Assert.Contains("icon texture=50401", Commands.Run("show " + Window + "Team"));
            int ap = me.Ap, gold = me.Gold;
            Commands.Run("click " + Window + "btn_2");
            Assert.Equal("SceneBattle", EngineHost.ActiveScene);
            Commands.Run("wait 60");
            string reward = Commands.Run("show UI Root/BattleRewardPanel");
            lock (w)
            {
                Assert.Equal(4, me.Sula.Team.Split('_').Length);
                Assert.Equal((2, 1, ap - 6, 10), (me.Sula.Status["1_1"], me.Sula.Status["1_2"], me.Ap, me.SulaCoin));
                Assert.Contains("0 label=\"" + (me.Gold - gold) + "\"", reward);
            }
            Assert.Contains("1 label=\"10\"", reward);
        }, seed: me => { me.Level = 30; me.Stage.Dice = new System.Random(7); });
    }
}
