/*
 * Looks up UI strings by enum for the device language, using one table that is built lazily on the
 * first lookup. Only a Chinese table exists, and it is registered under Chinese, ChineseSimplified
 * and ChineseTraditional. GetGameString falls back to English when the language or key is missing,
 * and falls back again to Chinese when English has no table. For example, on an English device the
 * lookup finds no English table and returns the Chinese string.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class LocalizationManager {
    /// <summary>
    /// Maps each language to its string table. The three Chinese keys share one dictionary
    /// instance, so a change made through one key shows in all three.
    /// </summary>
    public Dictionary<SystemLanguage, Dictionary<enStringEnum, string>> gameStrings = new Dictionary<SystemLanguage, Dictionary<enStringEnum, string>>();

    private static LocalizationManager localizationManagerInsta;
    private LocalizationManager() {
        Dictionary<enStringEnum, string> chineseStrings = new Dictionary<enStringEnum, string>();

        //主菜单
        chineseStrings.Add(enStringEnum.MainMenuTitle, "<color=#de10c8>六</color> <color=#f5b805>色</color> <color=#039340>谜</color> <color=#2a1771>盘</color>");
        // "&" marks where callers put a number, as PreLevelItem does with String.Replace.
        chineseStrings.Add(enStringEnum.LevelPrompt, "当前可选择第&关及以前的关卡");

        //游戏面板
        chineseStrings.Add(enStringEnum.GameTitle, "第&关");
        chineseStrings.Add(enStringEnum.TargetFigure, "目标图形");
        chineseStrings.Add(enStringEnum.GameOverTitle, "恭喜过关");
        chineseStrings.Add(enStringEnum.UseTime, "用时:");

        //按钮文本
        chineseStrings.Add(enStringEnum.NextLevel, "下一关");

        chineseStrings.Add(enStringEnum.ReturnMainMenu, "返 回");
        chineseStrings.Add(enStringEnum.RestartGame, "重新挑战");
        chineseStrings.Add(enStringEnum.CancelPass, "重置进度");
        chineseStrings.Add(enStringEnum.Prompt, "提示");
        chineseStrings.Add(enStringEnum.GetPromptContent, "完整观看一段15-30秒赞助商广告可获得本关提示，是否确认获取提示？");
        chineseStrings.Add(enStringEnum.Ok, "确  定");
        chineseStrings.Add(enStringEnum.Cancel, "取  消");
        chineseStrings.Add(enStringEnum.PromptFaile, "未完整观看赞助商广告，无法开启提示");
        chineseStrings.Add(enStringEnum.PlayNoVideoPrompt, "无视频资源，请确手机保网络正常");

        //指导界面文本
        chineseStrings.Add(enStringEnum.ZhiDaoTitle, "玩法");
        chineseStrings.Add(enStringEnum.ZhiDaoTitle1, "玩法说明");
        chineseStrings.Add(enStringEnum.ZhiDaoContent1, "");
        chineseStrings.Add(enStringEnum.ZhiDaoContent1DianJi, "点击后");
        chineseStrings.Add(enStringEnum.Iknow, "我懂了");
        chineseStrings.Add(enStringEnum.ClickKuai, "点击格子");
        chineseStrings.Add(enStringEnum.ClickCeng, "点击可切换层");
        chineseStrings.Add(enStringEnum.Tips, "苦逼的程序员非常感谢您的支持，点击开始按钮即可开始关卡提示。");
        chineseStrings.Add(enStringEnum.Start, "开  始");
        chineseStrings.Add(enStringEnum.Ceng, "第&层");
        // Holds two markers, &1 and &2, and a \r\n line break.
        chineseStrings.Add(enStringEnum.AutoPlayState, "&1/&2\r\n点击停止");
        gameStrings.Add(SystemLanguage.Chinese, chineseStrings);
        gameStrings.Add(SystemLanguage.ChineseSimplified, chineseStrings);
        gameStrings.Add(SystemLanguage.ChineseTraditional, chineseStrings);
    }

    public static string GetGameString(enStringEnum stringEnum) {
        if (localizationManagerInsta == null) {
            localizationManagerInsta = new LocalizationManager();
        }

        SystemLanguage systemLanguage = Application.systemLanguage;
        // A missing language or a missing key both switch the lookup to English. On a Chinese
        // device, a key absent from the Chinese table therefore also moves the lookup to English.
        if (!localizationManagerInsta.gameStrings.ContainsKey(systemLanguage) || !localizationManagerInsta.gameStrings[systemLanguage].ContainsKey(stringEnum)) {
            systemLanguage = SystemLanguage.English;
        }

        // English has no table here, so every fallback ends at Chinese.
        if (!localizationManagerInsta.gameStrings.ContainsKey(systemLanguage)) {
            systemLanguage = SystemLanguage.Chinese;
        }
        // Throws KeyNotFoundException when the table it settles on lacks the key.
        return localizationManagerInsta.gameStrings[systemLanguage][stringEnum];
    }
}
