using UnityEngine;

public class PuzzleTests : GameTest
{
    /// <summary>Title, picker, Stage1 played to the goal by the rules, next, and Stage2 open.</summary>
    [Fact]
    public void Stage1IsWonByPushingTheBlockIntoWaterAndOpensStage2()
    {
        Do("click startButtom", "wait 90");
        Assert.Contains("text stageText: まほうのいけ", Player.Show());
        Do("key Space", "wait 150", "tap", "tap", "wait 260");
        for (int i = 0; i < 5; i++) Do("key RightArrow", "wait 40");
        Do("wait 150");
        string shown = Player.Show();
        Assert.Contains("Player Mage (6, 0, 1)", shown);
        Assert.Contains("Block ブロック (5, -1.1, 1)", shown);
        Assert.Contains("button nextButton", shown);
        Assert.True(PlayerData.IsStageCleared("Stage1"));
        Do("click nextButton", "wait 90", "key RightArrow", "wait 20");
        shown = Player.Show();
        Assert.Contains("scene Stage", shown);
        Assert.Contains("text stageText: ほしのブロック", shown);
    }
}
