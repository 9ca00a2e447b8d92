/*
 * Drives the game through a scripted scene and checks the screen text and the captured console
 * output. Each test calls Kai to point the locale, the data folder and a new temp prefs file at a
 * fresh ChangJing, then sends taps through Tap and reads PingMu. ChongQi rebuilds the scene on the
 * same prefs file, so saved progress survives while scene state is rebuilt. Level files hold a
 * board line and a move line: Moves parses the second, and FollowMoves replays it. Tests share
 * static state (prefs path, Console output, dataPath, the reward answer), so the assembly
 * attribute turns off parallel runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game's jobs through the host's scene and taps, one test a job, then the rules they rest on.
/// Each test starts a fresh scene on its own save file.
/// </summary>
public class YouXiTests
{
    /// <summary>
    /// Prefs keys that tests seed before start and read back afterwards, so they must match the
    /// keys the game saves under, as the asserts on PlayerPrefs show.
    /// </summary>
    const string passLevelKey = "PassLevelKeyYXMP";
    const string tiShiKey = "YiJieSuoTiShiGuanKaKey";
    const string wanFaKey = "IsShowWanFaKey";
    /// <summary>
    /// Captured once from Application.dataPath when the class is first used, before any Kai call
    /// overwrites it, so a later Kai without dataPath restores the original folder.
    /// </summary>
    static readonly string srcPath = Application.dataPath;
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets an empty log; a second Kai in
    /// the same test reuses this writer, and earlier output stays in it.
    /// </summary>
    StringWriter log = new StringWriter();
    ChangJing changJing;
    /// <summary>
    /// Kept so that ChongQi rebuilds the scene in the same mode the last Kai chose.
    /// </summary>
    bool isEditMode;

    /// <summary>
    /// Starts the game on a new save file that holds prefs, with the levels read from dataPath.
    /// </summary>
    string Kai(string lang = "en_US.UTF-8", bool isEditMode = false, string dataPath = null, params (string key, string value)[] prefs)
    {
        // Set before the scene is built, so the scene starts under this locale; the localization
        // test varies it.
        Environment.SetEnvironmentVariable("LANG", lang);
        this.isEditMode = isEditMode;
        Application.dataPath = dataPath ?? srcPath;
        // GetTempFileName creates a new empty file, so no progress leaks between starts; the
        // seeded prefs are saved before the scene exists to read them.
        PlayerPrefs.path = Path.GetTempFileName();
        foreach (var (key, value) in prefs)
        {
            PlayerPrefs.SetString(key, value);
        }
        PlayerPrefs.Save();
        // Reset on each start because tests change this static; the hint test's first Ok depends
        // on this default.
        AndroidJavaObject.rewardVideoAnswer = "DoNoRewardVideoAd";
        // Clears the private static tuiJianList through reflection so no list from an earlier
        // scene carries into this one.
        typeof(TuiJianGame).GetField("tuiJianList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Redirected before ChangJing is built so startup output, such as the ad init lines, lands
        // in log.
        Console.SetOut(log);
        return ChongQi();
    }

    /// <summary>
    /// A restart on the same save file.
    /// </summary>
    string ChongQi()
    {
        changJing = new ChangJing(isEditMode);
        // Runs one tap's worth of frames so startup work has happened before the screen is read.
        changJing.PaoZhen(ChangJing.tapSeconds);
        return changJing.PingMu();
    }

    /// <summary>
    /// Plain words such as "wait 10" go through DianJi like buttons. Each tap is followed by
    /// ChangJing.tapSeconds of frames, and only the screen after the last tap is returned.
    /// </summary>
    string Tap(params string[] taps)
    {
        foreach (string tap in taps)
        {
            changJing.DianJi(tap);
            changJing.PaoZhen(ChangJing.tapSeconds);
        }
        return changJing.PingMu();
    }

    static int[][] Moves(int level, string dataPath = null)
    {
        string file = Path.Combine(dataPath ?? srcPath, "Resources", "GameLevelDatas", level + ".txt");
        // Splits on "\r\n" and takes the second line; for a file ending "\r\n8,26,6" this gives
        // one move {8, 26, 6}, of which FollowMoves taps tile 8 and then tile 26.
        return File.ReadAllText(file).Split("\r\n")[1].Split(',').Select(int.Parse).Chunk(3).ToArray();
    }

    /// <summary>
    /// Taps each saved move's two tiles, newest first as the file holds them, with no frames between.
    /// </summary>
    void FollowMoves(int level, string dataPath = null)
    {
        // No frames run here, so callers advance time themselves (for example Tap("wait 1"))
        // before the end panel can appear.
        foreach (int[] move in Moves(level, dataPath))
        {
            changJing.DianJi("tile " + move[0]);
            changJing.DianJi("tile " + move[1]);
        }
    }

    static string CopyOfLevels()
    {
        // A fresh temp folder that holds copies of only the level files, so tests can delete or
        // overwrite levels without touching the source data.
        string dataPath = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(dataPath, "Resources", "GameLevelDatas"));
        foreach (string file in Directory.GetFiles(Path.Combine(srcPath, "Resources", "GameLevelDatas")))
        {
            File.Copy(file, Path.Combine(dataPath, "Resources", "GameLevelDatas", Path.GetFileName(file)));
        }
        return dataPath;
    }

    [Fact]
    public void StartUp_SetsUpAdsAndAnalytics_ShowsSavedProgress()
    {
        // A saved list of three levels gives 3/200; level 3 is starred and the next two are not.
        string screen = Kai(prefs: (passLevelKey, "1,2,3"));

        Assert.Contains("Umeng.StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY, HaoYouKuaiBao)", log.ToString());
        Assert.Contains("activity.InitAd(1, YOUR_AD_APP_ID, YOUR_BANNER_AD_ID)", log.ToString());
        Assert.Contains("activity.InitAd(2, YOUR_AD_APP_ID, YOUR_INTERSTITIAL_AD_ID)", log.ToString());
        Assert.Contains("3/200", screen);
        Assert.Contains("   3*    4    5", screen);
    }

    [Fact]
    public void LevelList_HasTwoHundredLevels_ScrolledNearHighestCleared()
    {
        // With 40 cleared, the list is scrolled to level 33.
        string screen = Kai(prefs: (passLevelKey, string.Join(",", Enumerable.Range(1, 40))));

        Assert.Contains("40/200", screen);
        Assert.Contains("  39*  40*\n   41", screen);
        Assert.Contains("  200\n", screen);
        Assert.Contains("scrolled to level 33:", screen);
    }

    [Fact]
    public void OpenLevel_UpToTwoPastHighestCleared_HomeGoesBack()
    {
        // Only "3" is saved, so level 5 (3 + 2) is the highest that opens. Setting wanFaKey to "0"
        // keeps the rules panel from opening on entry; the rules test omits it and sees the panel.
        Kai(prefs: new[] { (passLevelKey, "3"), (wanFaKey, "0") });

        Assert.Contains("当前可选择第5关及以前的关卡 (red)", Tap("level 6"));
        string screen = Tap("level 5");
        Assert.Contains("第5关", screen);
        Assert.Contains("[Home]", screen);
        Assert.Contains("1/200", Tap("Home"));

        // In edit mode, level 150 opens with no progress saved.
        Kai(isEditMode: true, prefs: (wanFaKey, "0"));
        Assert.Contains("第150关", Tap("level 150"));
    }

    [Fact]
    public void Play_DividesByGreatestCommonDivisor_CoprimeLetsSecondTileGo()
    {
        Kai(prefs: new[] { (passLevelKey, "1"), (wanFaKey, "0") });
        Tap("level 3");

        // The refused pair leaves the later tile shown in brackets as selected.
        string screen = Tap("tile 7", "tile 3");
        Assert.Contains("无公约数，点击无效 (red)", screen);
        Assert.Contains("      .      .      .      7      .      .\n      .    [3]      .      .      3      7\n", screen);

        screen = Tap("tile 7", "tile 18", "tile 33");
        Assert.Contains("÷2 (green)", screen);
        Assert.Contains("      .      4      .      .      .      .\n", screen);
        Assert.Contains("      .      4      .      .      4      .\n", screen);
        // After these taps caoZuoList holds one entry, so only one successful division was
        // recorded.
        Assert.Single(changJing.gameManager.gamePanel.caoZuoList);
    }

    [Fact]
    public void Win_SavesLevelOnce_EndPanelAfterOneSecondWithTime()
    {
        Kai(prefs: new[] { (passLevelKey, "1"), (wanFaKey, "0") });
        // Waiting 10 seconds before playing makes the shown time fall in 00:00:1x.
        Tap("level 3", "wait 10");

        FollowMoves(3);
        Assert.Contains("♪ success", log.ToString());
        // The success sound is logged when the winning tap lands, but the panel is still absent
        // after 0.8 s and present by 1.0 s.
        changJing.PaoZhen(0.8f);
        Assert.DoesNotContain("恭喜过关", changJing.PingMu());
        string screen = Tap("wait 0.2");
        Assert.Contains("恭喜过关", screen);
        Assert.Matches("用时:00:00:1\\d", screen);
        Assert.EndsWith("[Next] [Restart] [Back]\n", screen);
        Assert.Contains("activity.ShowInteractionAd()", log.ToString());

        // A second win on level 3 leaves the saved list at "1,3", with no duplicate entry.
        Tap("Restart");
        FollowMoves(3);
        Assert.Equal("1,3", PlayerPrefs.GetString(passLevelKey));
        Assert.Contains("第4关", Tap("wait 1", "Next"));
        Assert.Contains("2/200", Tap("Home"));
    }

    [Fact]
    public void Win_AdsSpacedAndSkippedOnHintPaidLevels_RatingWeChatAndLastLevel()
    {
        // tiShiKey "12" marks level 12 as having its hint unlocked, which matters for the ad count
        // after that level.
        Kai(lang: "zh_CN.UTF-8", prefs: new[] { (passLevelKey, "9"), (tiShiKey, "12"), (wanFaKey, "0") });
        Tap("level 10", "wait 10");
        FollowMoves(10);
        string screen = Tap("wait 1");
        Assert.Contains("DialogController.ShowPingLun(YOUR_STORE_APP_ID)", log.ToString());
        Assert.Contains("<WeChat>", screen);
        // Exactly one interstitial has been shown after level 10; it is still one after levels 11
        // and 12 below.
        Assert.Single(log.ToString().Split("ShowInteractionAd").Skip(1));

        Tap("Next");
        FollowMoves(11);
        Assert.DoesNotContain("<WeChat>", Tap("wait 1", "Next", "wait 10"));
        FollowMoves(12);
        Tap("wait 1");
        Assert.Single(log.ToString().Split("ShowInteractionAd").Skip(1));

        string dataPath = CopyOfLevels();
        // Overwrites level 200 with level 3's data so the known level-3 moves solve it; 198 saved
        // puts 200 in reach.
        File.Copy(Path.Combine(dataPath, "Resources", "GameLevelDatas", "3.txt"), Path.Combine(dataPath, "Resources", "GameLevelDatas", "200.txt"), true);
        Kai(dataPath: dataPath, prefs: new[] { (passLevelKey, "198"), (wanFaKey, "0") });
        Tap("level 200");
        FollowMoves(200, dataPath);
        screen = Tap("wait 1");
        Assert.Contains("[ResetProgress]", screen);
        Assert.DoesNotContain("[Next]", screen);
        // ResetProgress empties the in-memory list and removes the key rather than saving an empty
        // string.
        Assert.Contains("第1关", Tap("ResetProgress"));
        Assert.Empty(CommonDefine.passLevelList);
        Assert.False(PlayerPrefs.HasKey(passLevelKey));
    }

    [Fact]
    public void UndoAndReset_RestoreTheBoard()
    {
        Kai(prefs: new[] { (passLevelKey, "1"), (wanFaKey, "0") });
        string start = Tap("level 3");

        // Four taps make moves; Undo reverts the last, leaving one entry in caoZuoList.
        Tap("tile 19", "tile 31", "tile 10", "tile 7");
        string screen = Tap("Undo");
        Assert.Contains("      .      3      .      .      3      7\n", screen);
        Assert.Contains("      2      .      .      .      .      .\n", screen);
        Assert.Single(changJing.gameManager.gamePanel.caoZuoList);

        // After Reset, the full screen text equals the one captured on first entry, and the move
        // list is empty.
        Assert.Equal(start, Tap("wait 1", "Reset", "wait 1"));
        Assert.Empty(changJing.gameManager.gamePanel.caoZuoList);
    }

    [Fact]
    public void RulesOnceThenTutorialPointer_OnlyPointedTileResponds_DoneAfterLevelTwo()
    {
        // No prefs are seeded, so entering level 1 opens the rules panel, and a tile under it is
        // reported as not on screen.
        Kai();
        string screen = Tap("level 1");
        Assert.Contains("玩法说明", screen);
        Tap("tile 12");
        Assert.Contains("not on screen: tile 12", log.ToString());

        screen = Tap("Understood");
        Assert.DoesNotContain("玩法说明", screen);
        Assert.Contains("☞6", screen);
        // While the pointer is shown, a tap on another tile changes nothing and selects nothing.
        screen = Tap("tile 13");
        Assert.Contains("☞6", screen);
        Assert.DoesNotContain("[9]", screen);

        FollowMoves(1);
        Tap("wait 1", "Next");
        // The tutorial key is written only once level 2 is won, not after level 1.
        Assert.False(PlayerPrefs.HasKey("IsZhiDaoKey"));
        FollowMoves(2);
        Assert.True(PlayerPrefs.HasKey("IsZhiDaoKey"));

        screen = Tap("wait 1", "Back", "level 1");
        Assert.DoesNotContain("☞", screen);
        Assert.DoesNotContain("玩法说明", screen);
        Assert.Contains("玩法说明", Tap("Rules"));
        Assert.DoesNotContain("☞", Tap("Understood"));
    }

    [Fact]
    public void Hint_VideoOutcomes_UnlockedLevelReplaysItsSolution()
    {
        Kai(prefs: new[] { (passLevelKey, "1"), (wanFaKey, "0") });
        // A tile is selected before Hint is opened.
        Tap("level 3", "tile 7");
        Assert.Contains("是否确认获取提示", Tap("Hint"));
        // With the default answer from Kai, the reward request is sent but yields the no-video
        // message.
        Assert.Contains("无视频资源", Tap("Ok"));
        Assert.Contains("activity.ShowRewardVideoAd()", log.ToString());

        AndroidJavaObject.rewardVideoAnswer = "DoNotRewardVerify";
        Assert.Contains("未完整观看", Tap("Hint", "Ok"));
        AndroidJavaObject.rewardVideoAnswer = "DoRewardVerify";
        // Only a verified reward swaps the Hint button for Start and saves level 3 into tiShiKey.
        string screen = Tap("Hint", "Ok");
        Assert.Contains("[Start]", screen);
        Assert.DoesNotContain("[Hint]", screen);

        screen = Tap("Start");
        Assert.Contains("1/5 / 点击停止 (green)", screen);
        Assert.Contains("☞4", screen);
        // During playback no bracketed button appears above Home.
        Assert.DoesNotContain("[", screen.Split("[Home]")[0]);
        Assert.Equal("3", PlayerPrefs.GetString(tiShiKey));
        // Following the pointed move advances playback to step 2 of 5.
        Assert.Contains("2/5 / 点击停止", Tap("tile 19", "tile 31"));

        // Hint during playback stops it, and a second Hint restarts from step 1.
        screen = Tap("Hint");
        Assert.Contains("提示 (green)", screen);
        Assert.DoesNotContain("☞", screen);
        Assert.Contains("1/5 / 点击停止", Tap("Hint"));
    }

    [Fact]
    public void Sound_ToggleMutesAndMarks_KeptAcrossRestart()
    {
        Kai(prefs: (passLevelKey, "1"));
        Tap("level 1", "Understood");
        // Cleared so that the sound checks only see output from here on.
        log.GetStringBuilder().Clear();

        string screen = Tap("Sound", "Reset");
        Assert.Contains("<SoundOff>", screen);
        Assert.DoesNotContain("♪", log.ToString());

        // ChongQi keeps the prefs file, so the muted state persists.
        ChongQi();
        Assert.Contains("<SoundOff>", Tap("level 1"));
        Assert.DoesNotContain("♪", log.ToString());
        Assert.DoesNotContain("<SoundOff>", Tap("Sound"));
        Assert.Contains("♪ button", log.ToString());
    }

    [Fact]
    public void Recommended_ShowsAGameFromTheServer_OpensItsAndroidAddress()
    {
        string screen = Kai(lang: "zh_CN.UTF-8");
        // Each stub line is comma-separated: field 0 is the shown name, field 1 the icon file and
        // field 3 the address to open; Single picks the one game on screen.
        string[] game = File.ReadAllLines(Path.Combine(srcPath, "..", "stubs", "recommend", "TuiJian", "yfxc.txt"))
            .Select(line => line.Split(',')).Single(item => screen.Contains(item[0] + "已上线 / <点击下载>"));
        byte[] png = File.ReadAllBytes(Path.Combine(srcPath, "..", "stubs", "recommend", "TuiJian", game[1]));
        // In a PNG header, bytes 19 and 23 are the low bytes of width and height, compared here
        // with the size the screen shows.
        Assert.Contains("<Icon " + png[19] + "x" + png[23] + ">", screen);

        screen = Tap("Recommended");
        Assert.Contains("OpenURL " + game[3], log.ToString());
        Assert.Contains("Umeng.Event(999)", log.ToString());
        Assert.DoesNotContain("已上线", screen);
    }

    [Fact]
    public void LocalizedTexts_ChineseOnEverySystemLanguage()
    {
        // Both locales still show the Chinese texts.
        foreach (string lang in new[] { "zh_TW.UTF-8", "fr_FR.UTF-8" })
        {
            string screen = Kai(lang: lang);
            Assert.Contains("六 色 谜 盘", screen);
            screen = Tap("level 2");
            Assert.Contains("第2关", screen);
            Assert.Contains("玩法说明", screen);
            Assert.Contains("我懂了", screen);
            Assert.Contains("提示", screen);
        }
    }

    [Fact]
    public void EditMode_GenerateWritesMissingLevels_SaveWritesBoardAndMoves()
    {
        string dataPath = CopyOfLevels();
        string levels = Path.Combine(dataPath, "Resources", "GameLevelDatas");
        // With levels 2 and 3 removed, the edit-mode list marks them with "!", Save refuses and
        // Generate writes them.
        File.Delete(Path.Combine(levels, "2.txt"));
        File.Delete(Path.Combine(levels, "3.txt"));
        string level4 = File.ReadAllText(Path.Combine(levels, "4.txt"));

        string screen = Kai(isEditMode: true, dataPath: dataPath, prefs: (wanFaKey, "0"));
        Assert.Contains("    1   2!   3!    4", screen);
        screen = Tap("level 3");
        Assert.Contains("[Save] [Generate]", screen);
        Assert.Contains("没有生成关卡", Tap("Save"));
        Assert.Contains("成功生成200关", Tap("Generate"));
        // Generate leaves the existing level 4 file byte for byte unchanged.
        Assert.Equal(level4, File.ReadAllText(Path.Combine(levels, "4.txt")));

        // Each generated level is won by replaying its own saved moves.
        Kai(dataPath: dataPath, prefs: new[] { (passLevelKey, "1"), (wanFaKey, "0") });
        foreach (int level in new[] { 2, 3 })
        {
            Tap("level " + level);
            FollowMoves(level, dataPath);
            Assert.Contains("恭喜过关", Tap("wait 1"));
            Tap("Back");
        }

        Kai(isEditMode: true, dataPath: dataPath, prefs: (wanFaKey, "0"));
        // Tapping 26 and then 8 saves the move line "8,26,6", with the later tap first.
        Tap("level 4", "tile 26", "tile 8", "Save");
        Assert.Equal("1,1,1,1,1,1,1,1,1,1,1,5,1,1,9,8,1,1,1,1,1,1,1,9,6,1,1,1,1,8,1,1,1,1,6,5\r\n8,26,6", File.ReadAllText(Path.Combine(levels, "4.txt")));
    }

    [Fact]
    public void AdsApi_CallsReachTheActivity_AnswersComeBackBySendMessage()
    {
        Kai();
        bool rewarded = false;
        // The log shows each call reaching the activity in call order, with enAdType.Rewarded
        // logged as 3.
        AdController.adControllerInsta.InitAd(enAdType.Rewarded, "app", "video");
        AdController.adControllerInsta.ShowFullScreenAd();
        AdController.adControllerInsta.StopBanner();
        AndroidJavaObject.rewardVideoAnswer = "DoRewardVerify";
        AdController.adControllerInsta.ShowRewardBasedVideoAd(() => rewarded = true, null, null);

        Assert.Contains("activity.InitAd(3, app, video)\nactivity.ShowFullScreenVideoAd()\nactivity.StopBanner()\nactivity.ShowRewardVideoAd()", log.ToString());
        // The reward callback has already run by the time this assert is reached.
        Assert.True(rewarded);
    }

    [Fact]
    public void CommonDefine_SavedListsKeepOrderAndDropEmptyKey_TimeFormat()
    {
        Kai(prefs: (passLevelKey, "3,1,7"));
        // The saved order 3,1,7 is kept as is, not sorted.
        Assert.Equal(new[] { 3, 1, 7 }, CommonDefine.passLevelList);
        CommonDefine.yiJieSuoTiShiGuanKaList.AddRange(new[] { 5, 2 });
        CommonDefine.SaveYiJieSuoTiShiGuanKa();
        CommonDefine.passLevelList.Clear();
        // Saving an empty list removes the key, as asserted after the restart.
        CommonDefine.SavePassLevel();

        ChongQi();
        Assert.Empty(CommonDefine.passLevelList);
        Assert.False(PlayerPrefs.HasKey(passLevelKey));
        Assert.Equal(new[] { 5, 2 }, CommonDefine.yiJieSuoTiShiGuanKaList);
        // 3725.9 s is 3600 + 120 + 5 with the fraction dropped, giving 01:02:05; 360000 s gives
        // 100 hours, which are not wrapped.
        Assert.Equal("01:02:05", CommonDefine.TimeToString(3725.9f));
        Assert.Equal("100:00:00", CommonDefine.TimeToString(360000));
    }
}
