/*
 * Checks the title screen: start opens the stage picker, the language button switches and is kept,
 * the save is deleted only after three confirms, the volume sliders are kept, and the credit
 * window shows its text.
 */
using UnityEngine;

public class TitleTests : GameTest
{
    [Fact]
    public void StartOpensTheStagePicker()
    {
        Assert.Contains("bgm title", Player.Show());
        Do("click startButtom", "wait 90");
        Assert.Contains("scene Stage", Player.Show());
    }

    [Fact]
    public void LanguageIsSavedAndTheTitleReloadsInIt()
    {
        Assert.Contains("text titleText: まほうのいけ", Player.Show());
        // The language button reloads the title in the other language. After Boot the language is
        // still ENG, and a second click switches back.
        Do("click languageButton", "wait 60");
        Assert.Contains("text titleText: Magic Pond", Player.Show());
        Boot();
        Assert.Equal("ENG", PlayerData.Language);
        Assert.Contains("text startCaption: Start", Player.Show());
        Do("click languageButton", "wait 60");
        Assert.Contains("text startCaption: スタート", Player.Show());
    }

    [Fact]
    public void SaveIsDeletedOnlyBehindThreeConfirmsAndCancelKeepsIt()
    {
        PlayerData.SetStageClearFlag("Stage1");
        PlayerData.Save();
        // Cancel at the second confirm closes the confirm windows and keeps Stage1 cleared.
        Do("click deleteButton", "wait 30", "click okButton", "wait 30", "click cancelButton", "wait 40");
        Assert.True(PlayerData.IsStageCleared("Stage1"));
        Assert.DoesNotContain("confirmText", Player.Show());

        Do("click deleteButton", "wait 30");
        Assert.Contains("text confirmText: セーブデータを消しますか？", Player.Show());
        Do("click okButton", "wait 30");
        Assert.Contains("text confirmText2:", Player.Show());
        Do("click okButton", "wait 40");
        Assert.Contains("text confirmText3:", Player.Show());
        // The clear flag holds until the third ok and is gone after it, and after Boot as well.
        // The delete flow can then be started again.
        Assert.True(PlayerData.IsStageCleared("Stage1"));
        Do("click okButton", "wait 60");
        Assert.False(PlayerData.IsStageCleared("Stage1"));
        Boot();
        Assert.False(PlayerData.IsStageCleared("Stage1"));
        Do("click deleteButton", "wait 30");
        Assert.Contains("text confirmText: ", Player.Show());
    }

    [Fact]
    public void VolumeSlidersSetSoundsLevelsAndAreSavedWithTheSave()
    {
        Do("click configButton", "wait 30", "slide bgmVolumeSlider 0.25", "slide seVolumeSlider 0.5");
        // The sliders set Sound's levels at once, and the title bgm plays at the new volume of
        // 0.25.
        Assert.Equal(0.25f, Sound.GetInstance().bgmVolumeLevel);
        Assert.Equal(0.5f, Sound.GetInstance().seVolumeLevel);
        Assert.Contains("bgm title (volume 0.25)", Player.Show());
        Do("click closeConfigButton", "wait 40");
        Assert.Null(Find("configWindow"));
        // The levels are still there after a language click and Boot, so they are kept with the
        // saved data.
        Do("click languageButton", "wait 60");
        Boot();
        Assert.Equal(0.25f, Sound.GetInstance().bgmVolumeLevel);
        Assert.Equal(0.5f, Sound.GetInstance().seVolumeLevel);
    }

    [Fact]
    public void CreditsWindowShowsTheCreditFile()
    {
        Do("click creditButton", "wait 30");
        // The credit text starts with its bilingual heading, and the close button removes the
        // window.
        Assert.StartsWith("クレジット / Credits", Find<UnityEngine.UI.Text>("creditText").text);
        Do("click closeCreditButton", "wait 40");
        Assert.Null(Find("creditWindow"));
    }
}
