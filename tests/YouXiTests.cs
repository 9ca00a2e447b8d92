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
    const string passLevelKey = "PassLevelKeyYXMP";
    const string tiShiKey = "YiJieSuoTiShiGuanKaKey";
    const string wanFaKey = "IsShowWanFaKey";
    static readonly string srcPath = Application.dataPath;
    StringWriter log = new StringWriter();
    ChangJing changJing;
    bool isEditMode;

    /// <summary>
    /// Starts the game on a new save file that holds prefs, with the levels read from dataPath.
    /// </summary>
    string Kai(string lang = "en_US.UTF-8", bool isEditMode = false, string dataPath = null, params (string key, string value)[] prefs)
    {
        Environment.SetEnvironmentVariable("LANG", lang);
        this.isEditMode = isEditMode;
        Application.dataPath = dataPath ?? srcPath;
        PlayerPrefs.path = Path.GetTempFileName();
        foreach (var (key, value) in prefs)
        {
            PlayerPrefs.SetString(key, value);
        }
        PlayerPrefs.Save();
        AndroidJavaObject.rewardVideoAnswer = "DoNoRewardVideoAd";
        typeof(TuiJianGame).GetField("tuiJianList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Console.SetOut(log);
        return ChongQi();
    }

    /// <summary>
    /// A restart on the same save file.
    /// </summary>
    string ChongQi()
    {
        changJing = new ChangJing(isEditMode);
        changJing.PaoZhen(ChangJing.tapSeconds);
        return changJing.PingMu();
    }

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
        return File.ReadAllText(file).Split("\r\n")[1].Split(',').Select(int.Parse).Chunk(3).ToArray();
    }

    /// <summary>
    /// Taps each saved move's two tiles, newest first as the file holds them, with no frames between.
    /// </summary>
    void FollowMoves(int level, string dataPath = null)
    {
        foreach (int[] move in Moves(level, dataPath))
        {
            changJing.DianJi("tile " + move[0]);
            changJing.DianJi("tile " + move[1]);
        }
    }

    static string CopyOfLevels()
    {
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
        string screen = Kai(prefs: (passLevelKey, "1,2,3"));

        Assert.Contains("Umeng.StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY, HaoYouKuaiBao)", log.ToString());
        Assert.Contains("activity.InitAd(1, YOUR_AD_APP_ID, YOUR_BANNER_AD_ID)", log.ToString());
        Assert.Contains("activity.InitAd(2, YOUR_AD_APP_ID, YOUR_INTERSTITIAL_AD_ID)", log.ToString());
        Assert.Contains("3/200", screen);
        Assert.Contains("   3*    4    5", screen);
    }
}
