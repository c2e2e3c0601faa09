/*
 * Checks the stage picker reached by the startButtom click. It covers which stages the arrow keys,
 * the left and right buttons and a flick can reach, and what name, tips, clear mark and camera
 * position each stage shows. It also covers how the picker leaves for a stage or for the title. A
 * stage stays out of reach until its key stage is cleared, so the tests set clear flags or edit
 * StageData first.
 */
using UnityEngine;

public class StageSelectTests : GameTest
{
    void OpenPicker() => Do("click startButtom", "wait 90");

    [Fact]
    public void LockedStageIsSkippedByArrowsButtonsAndFlick()
    {
        OpenPicker();
        // With Stage1 not cleared, both buttons are disabled and every move is refused, so the
        // first stage stays shown and the camera base stays at x 0.
        string shown = Do("key RightArrow", "wait 20", "show");
        Assert.Contains("text stageText: まほうのいけ", shown);
        Assert.Contains("button rightButton (not interactable)", shown);
        Assert.Contains("button leftButton (not interactable)", shown);
        Assert.Contains("rightButton is not interactable", Do("click rightButton"));
        Do("drag -100 0", "wait 20");
        Assert.Contains("text stageText: まほうのいけ", Player.Show());
        Assert.Equal(0f, Find("cameraBase").transform.position.x);
    }

    [Fact]
    public void OpenedStageIsReachedByArrowsButtonsAndFlickWithItsNameClearMarkAndCamera()
    {
        // Clearing Stage1 shows the CLEAR! mark on it and opens the second stage, which has no
        // clear mark of its own.
        PlayerData.SetStageClearFlag("Stage1");
        OpenPicker();
        Assert.Contains("text clearLabel: CLEAR!", Player.Show());
        Do("key RightArrow", "wait 20");
        string shown = Player.Show();
        Assert.Contains("text stageText: ほしのブロック", shown);
        Assert.Contains("text tipsText: ★のブロックは一マスずつしか動かないよ。", shown);
        Assert.DoesNotContain("clearLabel", shown);
        // On the second stage the camera base sits at x 1.5.
        Assert.Equal(1.5f, Find("cameraBase").transform.position.x, 3);
        Do("click leftButton", "wait 20");
        Assert.Contains("text stageText: まほうのいけ", Player.Show());
        Do("drag -100 0", "wait 20");
        Assert.Contains("text stageText: ほしのブロック", Player.Show());
        Do("drag 100 0", "wait 20");
        Assert.Contains("text stageText: まほうのいけ", Player.Show());
        Do("click rightButton", "wait 20");
        // rightButton on the last open stage leaves selectedChapter at 1.
        Assert.Equal(1, PlayerData.singleton.selectedChapter);
    }

    [Fact]
    public void StageNeedsItsKeyStageAndTheClearCount()
    {
        // A clear of Other does not open the second stage, whose key stage is Stage1. With the key
        // stage name emptied, a count of 2 still keeps it locked, and a count of 1 opens it.
        PlayerData.SetStageClearFlag("Other");
        OpenPicker();
        Do("key RightArrow", "wait 20");
        Assert.Contains("text stageText: まほうのいけ", Player.Show());
        StageData stage2 = Find("ほしのブロック").GetComponent<StageData>();
        stage2.keyStageName = "";
        stage2.keyStageCount = 2;
        Do("key RightArrow", "wait 20");
        Assert.Contains("text stageText: まほうのいけ", Player.Show());
        stage2.keyStageCount = 1;
        Do("key RightArrow", "wait 20");
        Assert.Contains("text stageText: ほしのブロック", Player.Show());
    }

    [Fact]
    public void NamesAndTipsFollowTheLanguage()
    {
        PlayerData.Language = "ENG";
        OpenPicker();
        string shown = Player.Show();
        Assert.Contains("text stageText: Magic Pond", shown);
        Assert.Contains("text tipsText: Push a block into the water, then walk over it.", shown);
    }

    [Fact]
    public void SpaceOpensTheStageAndEscapeReturnsToTitle()
    {
        OpenPicker();
        Do("key Space", "wait 100");
        // Both Space and the startButton click enter the Game scene with SRF.STAGE set to Stage1.
        Assert.Equal("Stage1", SRF.STAGE);
        Assert.Contains("scene Game", Player.Show());
        Boot();
        OpenPicker();
        Do("click startButton", "wait 100");
        Assert.Contains("scene Game", Player.Show());
        Boot();
        OpenPicker();
        // Escape goes back to the Title scene.
        Do("key Escape", "wait 60");
        Assert.Contains("scene Title", Player.Show());
    }
}
