/*
 * Plays the puzzle stages from the title with keys, drags and button clicks, and reads the board
 * back from Player.Show, whose lines give each piece's kind, name and (x, y, z) position. A block
 * at y -1.1 has sunk into the water and is walked over like floor; one at -0.1 still stands. Enter
 * and Move are the shared steps: Enter picks the chapter before the start click so the picker
 * opens on that stage, and Move repeats one arrow key.
 */
using UnityEngine;

public class PuzzleTests : GameTest
{
    /// <summary>From the title into a stage, past its prologue and start effect.</summary>
    static void Enter(int chapter)
    {
        PlayerData.singleton.selectedChapter = chapter;
        if (chapter == 1) PlayerData.SetStageClearFlag("Stage1");
        Do("click startButtom", "wait 90", "key Space", "wait 150", "tap", "tap");
        if (chapter == 1) Do("wait 30", "click 1", "wait 30");
        Do("wait 260");
    }

    static string Move(string key, int times = 1)
    {
        // Each press is followed by wait 40 so one step finishes before the next; the board is
        // read once at the end, so only the final position is returned.
        for (int i = 0; i < times; i++) Do("key " + key, "wait 40");
        return Player.Show();
    }

    /// <summary>Title, picker, Stage1 played to the goal by the rules, next, and Stage2 open.</summary>
    [Fact]
    public void Stage1IsWonByPushingTheBlockIntoWaterAndOpensStage2()
    {
        Do("click startButtom", "wait 90");
        Assert.Contains("text stageText: まほうのいけ", Player.Show());
        Do("key Space", "wait 150", "tap", "tap", "wait 260");
        // The first press takes the mage from x 1 to 2. The second pushes the block that stood at
        // x 3, as the undo test shows; it slides on to x 5 and sinks to -1.1.
        Do("key RightArrow", "wait 40");
        string shown = Move("RightArrow");
        Assert.Contains("Player Mage (3, 0, 1)", shown);
        Assert.Contains("Block ブロック (5, -1.1, 1)", shown);
        // Three more steps cross the sunken block to x 6, the goal, after which the next button
        // appears and the mage swings in a loop.
        shown = Move("RightArrow", 3);
        Assert.Contains("Player Mage (6, 0, 1)", shown);
        Do("wait 150");
        Assert.Contains("button nextButton", Player.Show());
        Assert.True(Find("Mage").GetComponent<Animator>().GetBool("LoopSwing"));
        Assert.True(PlayerData.IsStageCleared("Stage1"));
        Do("click nextButton", "wait 90", "key RightArrow", "wait 20");
        shown = Player.Show();
        Assert.Contains("scene Stage", shown);
        Assert.Contains("text stageText: ほしのブロック", shown);
        // Stage1 still counts as cleared after Boot, the same check the title tests use for saved
        // data.
        Boot();
        Assert.True(PlayerData.IsStageCleared("Stage1"));
    }

    [Fact]
    public void PrologueFollowsTheLanguageAndTheStartEffectFadesIn()
    {
        // Setting the language before the start click selects the English prologue line.
        PlayerData.Language = "ENG";
        Do("click startButtom", "wait 90", "key Space", "wait 150", "tap");
        Assert.Contains("text talkText: Let's reach the goal across the pond!", Player.Show());
        Do("tap", "wait 30");
        Assert.Contains("fade RGBA(0, 0, 0, 0.", Player.Show());
        Do("wait 60");
        Assert.Contains("picture getReadyImage: get_ready", Player.Show());
        // The undo button stays disabled through the start effect; the later check ends in a
        // newline so that it fails if the (not interactable) suffix is still there.
        Assert.Contains("undoButton (not interactable)", Player.Show());
        Do("wait 70");
        Assert.True(Find<ParticleSystem>("stageStartParticle").isPlaying);
        Do("wait 80");
        Assert.Contains("button undoButton\n", Player.Show());
    }

    [Fact]
    public void WallsRaisedFloorAndUnitsBlockAStep()
    {
        Enter(0);
        // UpArrow into a wall leaves the mage at (1, 0, 1) but still turns it to angle 0, and
        // LeftArrow is blocked as well.
        Assert.Contains("Player Mage (1, 0, 1)", Move("UpArrow"));
        Assert.Equal(0f, Find("Mage").GetComponent<Unit3D>().AngleY);
        Assert.Contains("Player Mage (1, 0, 1)", Move("LeftArrow"));
        // A Slime created in the mage's way keeps the RightArrow step from happening.
        UnitMgr.Create(Unit3D.uParty.Enemy, "Slime", 1, 2, 1);
        Do("wait 2");
        Assert.Contains("Player Mage (1, 0, 1)", Move("RightArrow"));
        Boot();
        Enter(1);
        // The second stage starts the mage at (1, 0, 2) instead, and both DownArrow and RightArrow
        // leave it there.
        Assert.Contains("Player Mage (1, 0, 2)", Player.Show());
        Assert.Contains("Player Mage (1, 0, 1)", Move("DownArrow"));
        Assert.Contains("Player Mage (1, 0, 1)", Move("RightArrow"));
    }

    [Fact]
    public void ADragStepsACellAndADragTowardsAWallOnlyTurns()
    {
        Enter(0);
        // A 60-unit drag to the right acts as one RightArrow step and turns the mage to 90. A drag
        // up into a wall only turns it back to 0 and does not move it.
        Do("drag 60 0", "wait 40");
        Assert.Contains("Player Mage (2, 0, 1)", Player.Show());
        Assert.Equal(90f, Find("Mage").GetComponent<Unit3D>().AngleY);
        Do("drag 0 60", "wait 40");
        Assert.Contains("Player Mage (2, 0, 1)", Player.Show());
        Assert.Equal(0f, Find("Mage").GetComponent<Unit3D>().AngleY);
    }

    [Fact]
    public void StarBlockMovesOneCellAPushAndSinksAsFloor()
    {
        Enter(1);
        // Unlike the plain block, the star block moves one cell per push: after two steps it
        // stands at x 4, the third step sinks it at x 5, and three more take the mage over it to x
        // 7.
        string shown = Move("RightArrow", 2);
        Assert.Contains("Block スターブロック (4, -0.1, 2)", shown);
        Assert.Contains("Player Mage (3, 0, 2)", shown);
        shown = Move("RightArrow");
        Assert.Contains("Block スターブロック (5, -1.1, 2)", shown);
        shown = Move("RightArrow", 3);
        Assert.Contains("Player Mage (7, 0, 2)", shown);
    }

    [Fact]
    public void UndoAfterAPushThatSankABlockRestoresItAsABlock()
    {
        Enter(0);
        Move("RightArrow", 2);
        // Undo after the sinking push brings the block back at height -0.1 and on the Block layer
        // again, so it is a pushable block and no longer floor.
        Do("click undoButton", "wait 20");
        string shown = Player.Show();
        Assert.Contains("Player Mage (2, 0, 1)", shown);
        Assert.Contains("Block ブロック (3, -0.1, 1)", shown);
        Assert.Equal(LayerMask.NameToLayer("Block"), Find("ブロック").layer);
        // R returns the mage to its start. A second R from the start changes nothing, and the
        // stage then plays out the same as the first time.
        Do("key R", "wait 20");
        Assert.Contains("Player Mage (1, 0, 1)", Player.Show());
        Do("key R", "wait 20");
        Assert.Contains("Player Mage (1, 0, 1)", Player.Show());
        Assert.Contains("Block ブロック (5, -1.1, 1)", Move("RightArrow", 2));
    }

    [Fact]
    public void RetryAndReturnAskFirstAndCancelStays()
    {
        Enter(0);
        Move("RightArrow");
        // Escape only asks to return. Cancel closes the confirm window and keeps the position
        // reached.
        Do("key Escape", "wait 40");
        Assert.Contains("text returnConfirnText:", Player.Show());
        Do("click cancelButton", "wait 40");
        Assert.Null(Find("confirmWindow"));
        Assert.Contains("Player Mage (2, 0, 1)", Player.Show());
        Do("click retryButton", "wait 40");
        Assert.Contains("text retryConfirmText:", Player.Show());
        // Confirming the retry replays the prologue with the mage back at the start. The last
        // Escape and decision click leave the puzzle for the Stage scene.
        Do("click decisionButton", "wait 60");
        string shown = Player.Show();
        Assert.Contains("text talkText: 池の向こうのゴールまで行こう！", shown);
        Assert.Contains("Player Mage (1, 0, 1)", shown);
        Do("tap", "wait 260");
        Do("key Escape", "wait 40", "click decisionButton", "wait 90");
        Assert.Contains("scene Stage", Player.Show());
    }

    [Fact]
    public void HintButtonPlaysTheHintScriptInTheLanguage()
    {
        Enter(0);
        // While the hint talk is shown, RightArrow does not move the mage; two taps end the hint
        // and SRF.singleton is then disabled.
        Do("click hintButton", "wait 60");
        Assert.Contains("text talkText: ブロックを押すと", Player.Show());
        Assert.Contains("Player Mage (1, 0, 1)", Move("RightArrow"));
        Do("tap", "tap", "wait 5");
        Assert.False(SRF.singleton.enabled);
        Boot();
        PlayerData.Language = "ENG";
        Enter(0);
        Do("click hintButton", "wait 60");
        Assert.Contains("text talkText: A pushed block slides", Player.Show());
        Do("tap", "tap", "wait 60");
        // After UpdateScenario loads a script whose *Hints label holds only the English line, the
        // hint button plays that label.
        SRF.UpdateScenario(Script("HintsOnly", "*Hints\ntalk システム\nEnglish only.\nend\nexit\n"));
        Do("click hintButton", "wait 60");
        Assert.Contains("text talkText: English only.", Player.Show());
    }
}
