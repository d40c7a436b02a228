using UnityEngine;
using Xunit;

public class LevelStartTests : GameTest
{
    [Fact]
    public void LevelOneStartsFromItsFileWithPlayerSoldierFencesAndHud()
    {
        Play(1);

        Assert.Equal(102, Map.Length);
        Assert.Equal(76, Map[0].Length);
        Assert.Equal(AreaState.EnemyLand, Map[50][40].State);
        var player = FindScript<PlayerBehavior>();
        Assert.True(player.gameObject.activeSelf);
        Assert.Equal(20, player.GetX());
        Assert.Equal(9, player.GetY());
        Assert.Single(FindScript<GameSceneController>().SoldierBehaviors);
        Assert.NotNull(Find("EnemyAreaBorderPost(Clone)"));
        Assert.Equal("50%", TextOf("GameGoalPercentage"));
        Assert.Equal(1f, Time.timeScale);
    }
}
