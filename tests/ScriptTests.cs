/*
 * Runs small scenario scripts through SRF and checks the variables it stores and the UI it builds.
 * Each test starts a script with Run, or hands a script built by Script to SRF.UpdateScenario,
 * then moves on with waits, taps and clicks. Results are read back with SRF.GetFloat, GetBool and
 * GetString. A name never set reads 0 as a float and null as a string, which is how the tests
 * prove that a line never ran.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptTests : GameTest
{
    /// <summary>
    /// One run covers every kind of value. score is set to 1 and then raised by 2.5 to 3.5. x is
    /// set as a number, a boolean and a word in turn and keeps all three readings. greet_ing is
    /// split over two lines that join to hello. goto jump skips score 100. goto nowhere names no
    /// label and is passed over. incr on unset fresh starts from 0 and gives 4. wait 0.5 holds back
    /// after, and nothing after exit runs.
    /// </summary>
    const string Variables = @"// a comment
# another comment
*スタート
set score 1
incr score 2.5
set x 7
set x TRUE
set x word
set greet_ing hel_
  lo
goto jump
set score 100
*jump
goto nowhere
incr fresh 4
wait 0.5
set after 1
exit
set never 1
";

    [Fact]
    public void LabelsGotoSetIncrAndWaitRunALineAFrameUntilExit()
    {
        // Replacing each \n with \r\n checks that Windows line endings parse the same way.
        Run("Variables", Variables.Replace("\n", "\r\n"));
        Do("wait 20");
        Assert.Equal(3.5f, SRF.GetFloat("score"));
        Assert.Equal(7f, SRF.GetFloat("x"));
        Assert.True(SRF.GetBool("x"));
        Assert.Equal("word", SRF.GetString("x"));
        Assert.Equal("hello", SRF.GetString("greet_ing"));
        Assert.Equal(4f, SRF.GetFloat("fresh"));
        // After wait 20 the wait 0.5 line is still holding, so after is unset and the runner is
        // still enabled. After wait 30 more, after is set and exit has disabled it.
        Assert.Equal(0f, SRF.GetFloat("after"));
        Assert.True(SRF.singleton.enabled);
        Do("wait 30");
        Assert.Equal(1f, SRF.GetFloat("after"));
        Assert.False(SRF.singleton.enabled);
        // never comes after exit, so GetFloat reads 0 and GetString reads null.
        Assert.Equal(0f, SRF.GetFloat("never"));
        Assert.Null(SRF.GetString("never"));
    }

    [Fact]
    public void UnknownLabelDoesNotStartAndInactiveLabelsAreNotFound()
    {
        SRF.UpdateScenario(Script("Labels", "*スタート\nset a 1\nexit\n*other\nset b 1\nexit\n"));
        // IsExistLabel finds labels in the script passed to UpdateScenario, not only the one at
        // the top.
        Assert.True(SRF.IsExistLabel("other"));
        Assert.False(SRF.IsExistLabel("missing"));
        // Playing a missing label runs nothing and leaves the runner disabled. Playing other
        // starts at that label, so a, which sits under スタート, stays unset.
        SRF.Play("missing");
        Do("wait 5");
        Assert.False(SRF.singleton.enabled);
        Assert.Equal(0f, SRF.GetFloat("a"));
        SRF.Play("other");
        Do("wait 5");
        Assert.Equal(1f, SRF.GetFloat("b"));
        Assert.Equal(0f, SRF.GetFloat("a"));
    }

    [Fact]
    public void WaitClickHoldsUntilTheMouseIsReleased()
    {
        // wait click holds for 30 steps without a tap; only the tap lets set clicked run.
        Run("Click", "wait click\nset clicked 1\nexit\n");
        Do("wait 30");
        Assert.Equal(0f, SRF.GetFloat("clicked"));
        Do("tap", "wait 2");
        Assert.Equal(1f, SRF.GetFloat("clicked"));
    }

    [Fact]
    public void UpdateScenarioLoadSceneContinueAndQuit()
    {
        Script("Second", "*スタート\nset second 1\nloadscene Stage\nexit\n");
        // updatescenario switches to Second from its *スタート label, so the rest of First never runs.
        // first stays 0 while second is 1, STAGE names Second, and Second's loadscene has moved to
        // the Stage scene.
        Run("First", "updatescenario Second\nset first 1\n");
        Do("wait 60");
        Assert.Equal("Second", SRF.STAGE);
        Assert.Equal(1f, SRF.GetFloat("second"));
        Assert.Equal(0f, SRF.GetFloat("first"));
        Assert.Contains("scene Stage", Player.Show());

        // continue leads to the InterMission scene and ends the script there, so the line after it
        // never sets after.
        Run("Continue", "continue\nset after 1\n");
        Do("wait 90");
        Assert.Contains("scene InterMission", Player.Show());
        Do("wait 60");
        Assert.False(SRF.singleton.enabled);
        Assert.Equal(0f, SRF.GetFloat("after"));

        // quit sets Engine.quit and stops before the next line.
        Run("Quit", "quit\nset after 1\n");
        Do("wait 10");
        Assert.True(Engine.quit);
        Assert.Equal(0f, SRF.GetFloat("after"));
    }

    /// <summary>
    /// talk opens a block with 勇者 as speaker, and name changes the speaker to 村人 inside the same
    /// block. talk システム leaves the name label empty and shows no face window. end closes the talk
    /// before done is set.
    /// </summary>
    const string Dialogue = @"talk 勇者
こんにちは、今日はいい天気ですね。
name 村人
そうですね。
talk システム
三行目です。
四行目です。
五行目です。
end
set done 1
exit
";

    static string TalkText => Find<Text>("talkText").text;

    [Fact]
    public void DialogueShowsLetterByLetterAClickCompletesAndTheNextAdvances()
    {
        Run("Dialogue", Dialogue);
        Do("wait 8");
        Assert.Equal("勇者", Find<Text>("nameLabel").text);
        // After wait 8 the line is only partly typed. A tap completes it without advancing, and
        // the next tap moves on to 村人's line.
        Assert.InRange(TalkText.Length, 1, 10);
        Do("tap", "wait 1");
        Assert.Equal("こんにちは、今日はいい天気ですね。", TalkText);
        Assert.Equal("勇者", Find<Text>("nameLabel").text);
        Do("tap", "wait 30");
        Assert.Equal("村人", Find<Text>("nameLabel").text);
        Assert.Equal("そうですね。", TalkText);

        // The back log lists each speaker in 【】 with their lines. A tap while it is open does not
        // advance the dialogue.
        Do("click backLogButton", "wait 30");
        string log = Find<Text>("backLogText").text;
        Assert.Contains("【勇者】", log);
        Assert.Contains("こんにちは、今日はいい天気ですね。", log);
        Assert.Contains("【村人】", log);
        Do("tap", "wait 10");
        Assert.Equal("村人", Find<Text>("nameLabel").text);
        Do("click closeBackLogButton", "wait 40");
        Assert.Null(Find("backLogWindow"));

        // hideButton removes the talk window. The next tap only brings it back on the same line,
        // and the tap after that advances.
        Do("click hideButton", "wait 2");
        Assert.Null(Find("talkWindow"));
        Do("tap", "wait 2");
        Assert.NotNull(Find("talkWindow"));
        Assert.Equal("村人", Find<Text>("nameLabel").text);
        Do("tap", "wait 3");
        Assert.Equal("", Find<Text>("nameLabel").text);
        Assert.Null(Find("faceWindow"));
    }

    [Fact]
    public void AutoAdvancesByItselfSkipRunsThroughAndAClickStopsEither()
    {
        Run("Dialogue", Dialogue);
        // The option window sets auto speed 0.5 and message speed 0.1. At that message speed the
        // next line is still only 1 to 5 characters long 20 steps later.
        Do("wait 2", "click optionButton", "wait 30", "slide autoSpeedSlider 0.5", "slide messageSpeedSlider 0.1",
            "click closeOptionButton", "wait 40", "tap", "tap", "wait 5");
        Assert.Equal("村人", Find<Text>("nameLabel").text);
        Do("wait 20");
        Assert.InRange(TalkText.Length, 1, 5);
        // Auto completes the line. A tap stops auto, so the line is unchanged 60 steps later.
        // Clicking auto again lets the dialogue move on by itself to the システム block.
        Do("click autoButton", "wait 30");
        Assert.Equal("そうですね。", TalkText);
        Do("tap", "wait 60");
        Assert.Equal("そうですね。", TalkText);
        Do("click autoButton");
        Do("wait 40");
        Assert.Equal("", Find<Text>("nameLabel").text);
        Do("tap", "wait 200");
        Assert.Equal("三行目です。", TalkText);
        // After skip is clicked, the script runs through to the end: done is set and the talk
        // window is gone.
        Do("tap", "wait 2", "click skipButton", "wait 50");
        Assert.Equal(1f, SRF.GetFloat("done"));
        Assert.Null(Find("talkWindow"));
    }

    [Fact]
    public void AskConfirmAndTipsBranchOnTheAnswer()
    {
        // ask makes one button per option, named 1 to 3, and the answer or elseans branch with the
        // chosen number runs. confirm takes the text, label and yes and no captions, and no
        // answers 0. tips shows a Tips window with only an ok button.
        Run("Choices", @"ask 右へ 左へ 上へ
answer 1
set went 1
elseans 2
set went 2
elseans 3
set went 3
endans
confirm 本当に？ 確認 はい いいえ
answer 1
set sure 1
elseans 0
set sure -1
endans
tips ヒントです
set done 1
exit
");
        Do("wait 30");
        // Button 2 holds the second option and there is no button 4. Clicking 2 runs the elseans 2
        // branch and removes the buttons.
        Assert.Equal("左へ", Find("2").GetComponentInChildren<Text>().text);
        Assert.Null(Find("4"));
        Do("click 2", "wait 30");
        Assert.Equal(2f, SRF.GetFloat("went"));
        Assert.Null(Find("1"));
        Assert.Equal("本当に？", Find<Text>("confirmText").text);
        Assert.Equal("はい", Find<Text>("yesText").text);
        Do("click noButton", "wait 40");
        Assert.Equal(-1f, SRF.GetFloat("sure"));
        Assert.Equal("Tips", Find<Text>("confirmLabel").text);
        Assert.Null(Find("yesButton"));
        Do("click okButton", "wait 40");
        Assert.Equal(1f, SRF.GetFloat("done"));
        Assert.Null(Find("confirmWindow"));
    }

    [Fact]
    public void PicturesAreDrawnMovedChangedLayeredShakenAndCleared()
    {
        // img draws sprite chara as the picture hero at 10, 20 in its own 200 by 300 size. moveimg
        // over 0.5 holds the script, so moved is set only once hero reaches 100, 50.
        Run("Img", "img chara hero 10 20\nmoveimg hero 100 50 0.5\nset moved 1\n");
        Do("wait 3");
        Image hero = Find<Image>("hero");
        Assert.Equal("chara", hero.sprite.name);
        Assert.Equal(new Vector2(200, 300), hero.rectTransform.sizeDelta);
        Do("wait 15");
        Assert.InRange(hero.transform.localPosition.x, 20f, 90f);
        Assert.Equal(0f, SRF.GetFloat("moved"));
        Do("wait 20");
        Assert.Equal(new Vector3(100, 50, 0), hero.transform.localPosition);
        Assert.Equal(1f, SRF.GetFloat("moved"));

        // changeimg swaps hero's sprite, the 64 32 on the second img set its size, and
        // movelayerfirst puts hero at sibling index 0.
        Run("Img2", "changeimg hero UI_fire\nimg chara second 0 0 64 32 2\nmovelayerfirst hero\nexit\n");
        Do("wait 6");
        Assert.Contains("picture hero: UI_fire", Player.Show());
        Assert.Equal(new Vector2(64, 32), Find<Image>("second").rectTransform.sizeDelta);
        Assert.Equal(0, hero.transform.GetSiblingIndex());
        // movelayerlast puts second at index 9 and movelayer puts hero at 4. Index 9 fits the
        // limit of ten pictures that the Paint loop shows: p0 to p9 are made and p10 is not. Once
        // the shake ends, hero is back at its place.
        Run("Img3", "movelayerlast second\nmovelayer hero 4\nshakeimg hero 0.2\nexit\n");
        Do("wait 5");
        Assert.Equal(4, hero.transform.GetSiblingIndex());
        Assert.Equal(9, Find("second").transform.GetSiblingIndex());
        Do("wait 20");
        Assert.Equal(new Vector3(100, 50, 0), hero.transform.localPosition);
        // clearimg with a name removes only that picture; without one it removes them all.
        Run("Img4", "clearimg second\nexit\n");
        Do("wait 3");
        Assert.Null(Find("second"));
        Assert.NotNull(Find("hero"));
        Run("Img5", "clearimg\nexit\n");
        Do("wait 3");
        Assert.DoesNotContain("picture", Player.Show());
        for (int i = 0; i <= 10; i++) Picture.Paint("p" + i, "chara");
        Assert.NotNull(Find("p9"));
        Assert.Null(Find("p10"));
    }

    [Fact]
    public void SoundFadeAndEffectCommands()
    {
        // bgm plays at volume 1 and se kettei-01 plays as a one-shot. se with the extra 2 plays
        // kaifuku as a clip on a non-looping source instead.
        Run("Sounds", "bgm puzzle\nse kettei-01\nse kaifuku 2\nexit\n");
        Do("wait 5");
        Assert.Contains("bgm puzzle (volume 1)", Player.Show());
        AudioSource[] sources = Find("Sound").GetComponents<AudioSource>();
        Assert.Contains(sources, s => s.lastOneShot?.name == "kettei-01");
        Assert.Contains(sources, s => !s.loop && s.isPlaying && s.clip.name == "kaifuku");
        Run("Stop", "stopbgm\nexit\n");
        Do("wait 3");
        Assert.DoesNotContain("bgm", Player.Show());

        // fadeout 0.5 holds the script until the cover is fully black. Partway through, alpha is
        // still a fraction and a is unset; then alpha reaches 1 and a is set.
        Run("FadeOut", "fadeout 0.5\nset a 1\nexit\n");
        Do("wait 20");
        Assert.Contains("fade RGBA(0, 0, 0, 0.", Player.Show());
        Assert.Equal(0f, SRF.GetFloat("a"));
        Do("wait 20");
        Assert.Contains("fade RGBA(0, 0, 0, 1)", Player.Show());
        Assert.Equal(1f, SRF.GetFloat("a"));
        Run("FadeIn", "fadein 0.5\nexit\n");
        Do("wait 40");
        Assert.Contains("fade RGBA(0, 0, 0, 0)", Player.Show());
        Run("WhiteOut", "whiteout 0.5\nexit\n");
        Do("wait 40");
        Assert.Contains("fade RGBA(1, 1, 1, 1)", Player.Show());
        Run("WhiteIn", "whitein 0.5\nexit\n");
        Do("wait 40");
        Assert.Contains("fade RGBA(1, 1, 1, 0)", Player.Show());
        // hide 1 0 0 puts up an opaque red cover at once. show clears it, and shake 0.5 holds s
        // until the shake ends.
        Run("Hide", "hide 1 0 0\nexit\n");
        Do("wait 3");
        Assert.Contains("fade RGBA(1, 0, 0, 1)", Player.Show());
        Run("Show", "show\nshake 0.5\nset s 1\nexit\n");
        Do("wait 10");
        Assert.Contains("fade RGBA(0, 0, 0, 0)", Player.Show());
        Assert.Equal(0f, SRF.GetFloat("s"));
        Do("wait 30");
        Assert.Equal(1f, SRF.GetFloat("s"));

        // The Flash is not there after 8 steps but is at 23, so it appears late, at (2, 0, 3) with
        // scale 2 and alpha 0.5. The aura stands at (1, 0, 2) turned to 90, the splash is parented
        // to the Mage, and after 60 more steps all three are gone.
        Run("Effects", "create 味方 Mage 1 3 3\nplayeffect Flash 2 3 0.5 2 0.25\nplayemitter PS_Aura 1 2 90\nplayemitter PS_Splash Mage\nexit\n");
        Do("wait 8");
        Assert.Null(Find("Flash(Clone)"));
        Transform aura = Find("PS_Aura(Clone)").transform;
        Assert.Equal(new Vector3(1, 0, 2), aura.position);
        Assert.Equal(90f, aura.eulerAngles.y, 2);
        Assert.Same(Find("Mage").transform, Find("PS_Splash(Clone)").transform.parent);
        Do("wait 15");
        GameObject flash = Find("Flash(Clone)");
        Assert.Equal(new Vector3(2, 0, 3), flash.transform.position);
        Assert.Equal(Vector3.one * 2, flash.transform.localScale);
        Assert.Equal(0.5f, flash.GetComponent<SpriteRenderer>().color.a);
        Do("wait 60");
        Assert.Null(Find("Flash(Clone)"));
        Assert.Null(Find("PS_Aura(Clone)"));
        Assert.Null(Find("PS_Splash(Clone)"));
    }
}
