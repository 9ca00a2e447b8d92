/*
 * Keeps the game's saved progress and settings in PlayerPrefs and offers small helpers shared by
 * the panels. InitGameData must run before either list is read. It loads the cleared-level list
 * and the hint-unlocked list from comma-joined strings. The matching Save methods write the
 * in-memory lists back after callers change them. GameLevelData and CaoZuoData hold one level's
 * starting numbers and its ordered steps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CommonDefine
{
    public const enChannelId channelId = enChannelId.HaoYouKuaiBao;

    /// <summary>
    /// Level numbers the player has cleared; it is filled by InitGameData and persisted by
    /// SavePassLevel.
    /// </summary>
    public static List<int> passLevelList = new List<int>();
    private const string PassLevelKey = "PassLevelKeyYXMP";
    public const char splitChar = ',';

    private const string SoundKey = "SoundKey";
    private const string IsZhiDaoKey = "IsZhiDaoKey";
    private const string IsShowWanFaKey = "IsShowWanFaKey";

    private const string YiJieSuoTiShiGuanKaKey = "YiJieSuoTiShiGuanKaKey";
    public static List<int> yiJieSuoTiShiGuanKaList = new List<int>();

    public const int caoZuoPanSize = 6;
    public const int sumLevel = 200;

    public static void InitGameData()
    {
        passLevelList.Clear();
        ReadPassLevel();
        ReadYiJieSuoTiShiGuanKa();
    }

    private static void ReadPassLevel()
    {
        if (!PlayerPrefs.HasKey(PassLevelKey))
        {
            return;
        }
        // The stored value is never empty because SavePassLevel deletes the key instead; an empty
        // string would split into one empty entry that int.Parse rejects.
        string[] levelStrings = PlayerPrefs.GetString(PassLevelKey).Split(splitChar);
        foreach (var item in levelStrings)
        {
            passLevelList.Add(int.Parse(item));
        }
    }

    /// <summary>
    /// Joins with commas, e.g. [1, 2, 5] becomes "1,2,5"; an empty list removes the key so
    /// ReadPassLevel has nothing to parse.
    /// </summary>
    public static void SavePassLevel()
    {
        string levelString = string.Empty;
        foreach (var item in passLevelList)
        {
            if (levelString != string.Empty)
            {
                levelString += splitChar;
            }
            levelString += item;
        }
        if (levelString == string.Empty)
        {
            PlayerPrefs.DeleteKey(PassLevelKey);
        }
        else
        {
            PlayerPrefs.SetString(PassLevelKey, levelString);
        }
        PlayerPrefs.Save();
    }

    public static bool GetSound()
    {
        // Sound counts as on until SaveSound stores a value.
        return !PlayerPrefs.HasKey(SoundKey) || PlayerPrefs.GetInt(SoundKey) == 1;
    }

    public static void SaveSound(bool isOpenSound)
    {
        PlayerPrefs.SetInt(SoundKey, isOpenSound ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static void SaveIsZhiDao()
    {
        // GetIsZhiDao reads only whether the key exists, so the stored 0 carries no meaning.
        PlayerPrefs.SetInt(IsZhiDaoKey, 0);
        PlayerPrefs.Save();
    }

    public static bool GetIsZhiDao()
    {
        return PlayerPrefs.HasKey(IsZhiDaoKey);
    }

    public static void SaveIsShowWanFa()
    {
        PlayerPrefs.SetInt(IsShowWanFaKey, 0);
        PlayerPrefs.Save();
    }

    public static bool GetIsShowWanFa()
    {
        return PlayerPrefs.HasKey(IsShowWanFaKey);
    }

    private static void ReadYiJieSuoTiShiGuanKa()
    {
        yiJieSuoTiShiGuanKaList.Clear();
        if (!PlayerPrefs.HasKey(YiJieSuoTiShiGuanKaKey))
        {
            return;
        }
        string[] levelStrings = PlayerPrefs.GetString(YiJieSuoTiShiGuanKaKey).Split(splitChar);
        foreach (var item in levelStrings)
        {
            yiJieSuoTiShiGuanKaList.Add(int.Parse(item));
        }
    }

    public static void SaveYiJieSuoTiShiGuanKa()
    {
        string levelString = string.Empty;
        foreach (var item in yiJieSuoTiShiGuanKaList)
        {
            if (levelString != string.Empty)
            {
                levelString += splitChar;
            }
            levelString += item.ToString();
        }
        if (levelString == string.Empty)
        {
            PlayerPrefs.DeleteKey(YiJieSuoTiShiGuanKaKey);
        }
        else
        {
            PlayerPrefs.SetString(YiJieSuoTiShiGuanKaKey, levelString);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 3725.9 gives 1 hour with 125.9 left, then 2 minutes with 5.9 left, then 5 seconds, so
    /// "01:02:05"; 100 hours or more print every digit.
    /// </summary>
    public static string TimeToString(float time)
    {
        int hour = (int)(time / (60 * 60));
        time -= hour * 60 * 60;
        int minute = (int)(time / 60);
        time -= minute * 60;
        int second = (int)time;
        return IntToString(hour, 2) + ":" + IntToString(minute, 2) + ":" + IntToString(second, 2);
    }

    private static string IntToString(int number, int len)
    {
        string str = number.ToString();
        while (str.Length < len)
        {
            str = "0" + str;
        }
        return str;
    }

    /// <summary>
    /// Creates or overwrites the file and writes the text in the platform's default encoding.
    /// </summary>
    public static void WriteFile(string text, string path)
    {
        System.IO.FileStream fileStream = System.IO.File.Create(path);
        byte[] textByteArray = Encoding.Default.GetBytes(text);
        fileStream.Write(textByteArray, 0, textByteArray.Length);
        fileStream.Flush();
        fileStream.Close();
    }

    /// <summary>
    /// Both bounds are inclusive, hence max + 1; each call seeds from a fresh Guid, so calls made
    /// close together do not share a seed.
    /// </summary>
    public static int RandomInt(int min, int max)
    {
        System.Random rd = new System.Random(Guid.NewGuid().GetHashCode());
        return rd.Next(min, max + 1);
    }
}

/// <summary>
/// One level: kuaiNumberList holds each block's starting number by index, and caoZuoList holds the
/// steps that solve it, in order.
/// </summary>
public class GameLevelData
{
    public List<int> kuaiNumberList = new List<int>();
    public List<CaoZuoData> caoZuoList = new List<CaoZuoData>();
}

/// <summary>
/// One step: the indices of the two blocks it touches and the factor applied to both.
/// </summary>
public class CaoZuoData
{
    public List<int> kuaiIndexList = new List<int>();
    public int beiLv;
}
