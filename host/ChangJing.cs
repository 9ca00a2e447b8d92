/*
 * Builds the game's scene in code, runs it frame by frame and turns it into text, so that typed
 * commands can play it. The constructor wires every script field and records each button with its
 * handler in anNiuDic, each covering panel in zheDangList and each textless marker in biaoJiList.
 * Only then does it activate the root, so Awake and OnEnable see a complete scene. DianJi resolves
 * a command to an object and handler, KeDianJi checks it against the topmost shown panel, and
 * PaoZhen then advances game time. PingMu walks the active tree through Xie, handing the board and
 * level grid to XieQiPan and XieGuanKa.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds the scene that Unity would load, runs its frames, takes typed taps
/// and prints the screen. The start and the tests drive the game through it.
/// </summary>
public class ChangJing
{
    /// <summary>
    /// Game time run after each tap: within the 1 s that a "÷N" floats, so it is seen; the end
    /// panel, 1 s after a win, takes a "wait".
    /// </summary>
    public const float tapSeconds = 0.9f;
    /// <summary>
    /// PaoZhen runs whole frames of this length, so tapSeconds gives 0.9 / 0.05 = 18 frames and
    /// "wait 1" gives 20.
    /// </summary>
    const float frameSeconds = 0.05f;

    public GameManager gameManager;
    GameObject root;
    Transform grid;
    /// <summary>
    /// Keyed by object name, so button names must be unique; Xie also compares the stored object,
    /// so another object with a button's name is not listed as tappable.
    /// </summary>
    Dictionary<string, (GameObject go, Action onClick)> anNiuDic = new Dictionary<string, (GameObject, Action)>();
    // Panels that cover what lies under them, lowest first: while one shows, only its own buttons
    // take taps.
    List<GameObject> zheDangList = new List<GameObject>();
    /// <summary>
    /// Markers that have no text of their own; Xie prints them as &lt;name&gt; while they are
    /// active.
    /// </summary>
    List<GameObject> biaoJiList = new List<GameObject>();

    /// <summary>
    /// Builds the scene under an inactive root with the panels hidden and the prefab templates under
    /// an inactive holder, then activates the root.
    /// </summary>
    public ChangJing(bool isEditMode)
    {
        // Destroys any earlier scene and resets the clock and saved data, so a second ChangJing
        // starts as fresh as the first.
        Engine.Reset();
        // The root stays inactive while it is built: AddComponent then runs no Awake or OnEnable,
        // so no script wakes before its fields are assigned.
        root = NewGo("Canvas", null, false);
        // Stays inactive for good, so the templates never wake. Their copies keep their own active
        // flag (true), so an instantiated item under an active parent does wake.
        GameObject prefabs = NewGo("Prefabs", root, false);

        GameObject managerGo = NewGo("GameManager", root);
        gameManager = managerGo.AddComponent<GameManager>();
        gameManager.isEditMode = isEditMode;
        gameManager.canvasScaler = managerGo.AddComponent<CanvasScaler>();
        SoundManager soundManager = gameManager.soundManager = managerGo.AddComponent<SoundManager>();
        soundManager.audioSource = managerGo.AddComponent<AudioSource>();
        soundManager.successAudio = new AudioClip { name = "success" };
        soundManager.buttonAudio = new AudioClip { name = "button" };

        StartPanel startPanel = gameManager.startPanel = NewGo("StartPanel", root, false).AddComponent<StartPanel>();
        WenZi("Title", startPanel.gameObject, enStringEnum.MainMenuTitle);
        startPanel.passLevlText = WenZi("PassCount", startPanel.gameObject);
        startPanel.grid = NewGo("Grid", startPanel.gameObject).AddComponent<GridLayoutGroup>();
        startPanel.grid.cellSize = new Vector2(200, 200);
        startPanel.grid.spacing = new Vector2(20, 20);
        startPanel.grid.constraintCount = 4;
        // Kept for the "level" command and for XieGuanKa, which prints this grid instead of
        // recursing into it.
        grid = startPanel.grid.transform;
        PreLevelItem levelItem = NewGo("Level", prefabs).AddComponent<PreLevelItem>();
        levelItem.levelBkImage = levelItem.gameObject.AddComponent<Image>();
        levelItem.levelText = WenZi("Number", levelItem.gameObject);
        startPanel.preLevelItem = levelItem.gameObject;
        TuiJianGame tuiJianGame = gameManager.tuiJianGame = NewGo("TuiJian", startPanel.gameObject).AddComponent<TuiJianGame>();
        tuiJianGame.gameIcon = NewGo("Icon", tuiJianGame.gameObject).AddComponent<Image>();
        GameObject nameBk = AnNiu("Recommended", tuiJianGame.gameObject, tuiJianGame.OnTuiJianClick);
        tuiJianGame.gameName = WenZi("Name", nameBk);
        AnNiu("CloseRecommended", nameBk, tuiJianGame.OnCloseTuiJianClick);

        GamePanel gamePanel = gameManager.gamePanel = NewGo("GamePanel", root, false).AddComponent<GamePanel>();
        GameObject panelGo = gamePanel.gameObject;
        gamePanel.currentLevelText = WenZi("Title", panelGo);
        gamePanel.caoZuoPanRoot = NewGo("Board", panelGo).transform;
        PreKuaiItem kuaiItem = NewGo("Tile", prefabs).AddComponent<PreKuaiItem>();
        kuaiItem.kuaiImage = kuaiItem.gameObject.AddComponent<Image>();
        kuaiItem.kuaiText = WenZi("Number", kuaiItem.gameObject);
        gamePanel.preKuaiItem = kuaiItem.gameObject;
        PreGongYueShuItem gongYueShuItem = NewGo("Divisor", prefabs).AddComponent<PreGongYueShuItem>();
        gongYueShuItem.numberText = WenZi("Number", gongYueShuItem.gameObject);
        gamePanel.preGongYueShuItem = gongYueShuItem.gameObject;
        AnNiu("Home", panelGo, gamePanel.OnHomeButtonClick);
        AnNiu("Reset", panelGo, gamePanel.OnChongZhiClick);
        AnNiu("Undo", panelGo, gamePanel.OnCheXiaoClick);
        // The marker sits inside the Sound button and has no text, so it is listed in biaoJiList
        // to show up on screen.
        gamePanel.closeSoundFlg = NewGo("SoundOff", AnNiu("Sound", panelGo, gamePanel.OnSoundClick));
        biaoJiList.Add(gamePanel.closeSoundFlg);
        gamePanel.tiShiText = WenZi("Text", AnNiu("Hint", panelGo, gamePanel.OnTiShiClick));
        AnNiu("Rules", panelGo, gamePanel.OnWanFaClick, enStringEnum.ZhiDaoTitle);
        gamePanel.saveGuanKaButtonGo = AnNiu("Save", panelGo, gamePanel.OnSaveGuanKaButtonClick);
        gamePanel.shengChengGuanKaButtonGo = AnNiu("Generate", panelGo, gamePanel.OnShengChengGuanKaButtonClick);
        // Hidden at first; XieQiPan marks a tile with ☞ only while this object is active in the
        // hierarchy.
        gamePanel.zhiDaoShouZhi = NewGo("Pointer", panelGo, false).transform;
        // Covering panels are ranked by the order they are created here: EndBlocker, VideoDialog,
        // HintPrompt, RulesPanel, then EndPanel, the last one on top. EndBlocker holds no buttons,
        // so while it is topmost every tap is refused.
        gamePanel.gameEndBk = ZheDang("EndBlocker", panelGo);
        gamePanel.tiShiSelectGo = ZheDang("VideoDialog", panelGo);
        WenZi("Text", gamePanel.tiShiSelectGo, enStringEnum.GetPromptContent);
        AnNiu("Ok", gamePanel.tiShiSelectGo, gamePanel.OnCommitTiShiClick, enStringEnum.Ok);
        AnNiu("Cancel", gamePanel.tiShiSelectGo, gamePanel.OnQuXiaoTiShiClick, enStringEnum.Cancel);
        gamePanel.startTiShiGo = ZheDang("HintPrompt", panelGo);
        WenZi("Text", gamePanel.startTiShiGo, enStringEnum.Tips);
        AnNiu("Start", gamePanel.startTiShiGo, gamePanel.OnStartTiShiClick, enStringEnum.Start);
        gamePanel.wanFaPanelGo = ZheDang("RulesPanel", panelGo);
        WenZi("Title", gamePanel.wanFaPanelGo, enStringEnum.ZhiDaoTitle1);
        AnNiu("Understood", gamePanel.wanFaPanelGo, gamePanel.OnWanFaQuRenClick, enStringEnum.Iknow);

        // EndPanel hangs under the root and is registered last, so when it shows it outranks every
        // panel in GamePanel.
        EndPanel endPanel = gameManager.endPanel = ZheDang("EndPanel", root).AddComponent<EndPanel>();
        GameObject endGo = endPanel.gameObject;
        WenZi("Title", endGo, enStringEnum.GameOverTitle);
        endPanel.yongShiText = WenZi("Time", endGo);
        endPanel.nextLevelButtonGo = AnNiu("Next", endGo, endPanel.OnNextLevelButtonClick, enStringEnum.NextLevel);
        endPanel.chongZhiButtonGo = AnNiu("ResetProgress", endGo, endPanel.OnChongZhiJinDuClick, enStringEnum.CancelPass);
        AnNiu("Restart", endGo, endPanel.OnRestartButtonClick, enStringEnum.RestartGame);
        AnNiu("Back", endGo, endPanel.OnFanHuiZhuYeClick, enStringEnum.ReturnMainMenu);
        endPanel.weiXinGo = NewGo("WeChat", endGo);
        biaoJiList.Add(endPanel.weiXinGo);

        gameManager.promptText = WenZi("Prompt", NewGo("PromptHolder", root));
        // The holder stays active and only the text is hidden, so showing the text alone is enough
        // for it to be printed.
        gameManager.promptText.gameObject.SetActive(false);
        // Activating the root wakes the whole tree depth first, in the order built above, so
        // GameManager's Awake and OnEnable run before those of the panels.
        root.SetActive(true);
    }

    /// <summary>
    /// The parent is set before SetActive; a null parent makes the object a scene root.
    /// </summary>
    static GameObject NewGo(string name, GameObject parent, bool active = true)
    {
        GameObject go = new GameObject();
        go.name = name;
        go.transform.SetParent(parent?.transform);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A text on its own object; with a key it is a LocalizationText label.
    /// </summary>
    static Text WenZi(string name, GameObject parent, enStringEnum? stringEnum = null)
    {
        Text text = NewGo(name, parent).AddComponent<Text>();
        if (stringEnum != null)
        {
            text.gameObject.AddComponent<LocalizationText>().stringEnum = stringEnum.Value;
        }
        return text;
    }

    GameObject AnNiu(string name, GameObject parent, Action onClick, enStringEnum? label = null)
    {
        GameObject go = NewGo(name, parent);
        // A second button with the same name would replace the first one's entry.
        anNiuDic[name] = (go, onClick);
        if (label != null)
        {
            WenZi("Label", go, label);
        }
        return go;
    }

    GameObject ZheDang(string name, GameObject parent)
    {
        GameObject go = NewGo(name, parent, false);
        zheDangList.Add(go);
        return go;
    }

    public void PaoZhen(float seconds)
    {
        // The bound is rounded, so a duration that is not a multiple of 0.05 s is snapped to whole
        // frames (0.12 s gives 2.4, so 2 frames). Zero or negative seconds run no frames.
        for (int i = 0; i < Math.Round(seconds / frameSeconds); i++)
        {
            Engine.Frame(frameSeconds);
        }
    }

    /// <summary>
    /// One typed line: "level N", "tile N" (0-35), "wait S" or a button's name. A tap reaches only
    /// what is on screen and not covered by a panel.
    /// </summary>
    public void DianJi(string line)
    {
        // Extra spaces are dropped and words after the second are ignored.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        (GameObject go, Action onClick) anNiu;
        if (words[0] == "wait")
        {
            // "wait 1.5" runs 30 frames. A missing or malformed number throws, and Program catches
            // and prints the exception.
            PaoZhen(float.Parse(words[1], CultureInfo.InvariantCulture));
            return;
        }
        else if (words[0] == "level")
        {
            // Levels are numbered from 1, so "level 1" taps the grid's first child; a number
            // outside the list throws.
            PreLevelItem item = grid.children[int.Parse(words[1]) - 1].GetComponent<PreLevelItem>();
            anNiu = (item.gameObject, item.OnLevelClick);
        }
        else if (words[0] == "tile")
        {
            // Tiles are counted from 0, in the order of kuaiItemList.
            PreKuaiItem item = gameManager.gamePanel.kuaiItemList[int.Parse(words[1])];
            anNiu = (item.gameObject, item.OnKuaiClick);
        }
        else if (!anNiuDic.TryGetValue(words[0], out anNiu))
        {
            Console.WriteLine("no such tap: " + line);
            return;
        }
        // Level items and tiles pass the same on-screen and covering check as the named buttons.
        if (KeDianJi(anNiu.go))
        {
            anNiu.onClick();
        }
        else
        {
            Console.WriteLine("not on screen: " + line);
        }
    }

    /// <summary>
    /// On screen and, while a covering panel shows, inside the topmost one.
    /// </summary>
    bool KeDianJi(GameObject go)
    {
        // Walks up from the object towards the topmost active panel. If the panel is never met,
        // under ends as null and the tap is refused. With VideoDialog showing, "Ok" reaches it at
        // once, while "Home" climbs past GamePanel to null. With no panel showing, the loop does
        // not run.
        GameObject top = zheDangList.LastOrDefault(item => item.activeInHierarchy);
        Transform under = go.transform;
        while (top != null && under != null && under.gameObject != top)
        {
            under = under.parent;
        }
        return go.activeInHierarchy && under != null;
    }

    /// <summary>
    /// Every visible text (rich-text colour tags dropped, green and red ones marked), icons, marks,
    /// the board, the level list, then the buttons that take taps.
    /// </summary>
    public string PingMu()
    {
        StringBuilder screen = new StringBuilder();
        List<string> anNiuList = new List<string>();
        Xie(root.transform, screen, anNiuList);
        return screen.AppendLine(string.Join(" ", anNiuList)).ToString();
    }

    void Xie(Transform transform, StringBuilder screen, List<string> anNiuList)
    {
        GameObject go = transform.gameObject;
        // Only active children are descended into, so everything printed lies under the active
        // root and is active in the hierarchy.
        if (!go.activeSelf)
        {
            return;
        }
        // A button is listed only if a tap on it would be accepted, using the same check as
        // DianJi.
        if (anNiuDic.TryGetValue(go.name, out var anNiu) && anNiu.go == go && KeDianJi(go))
        {
            anNiuList.Add("[" + go.name + "]");
        }
        if (biaoJiList.Contains(go))
        {
            screen.AppendLine("<" + go.name + ">");
        }
        Text text = go.GetComponent<Text>();
        // Empty texts are skipped, so labels that no script has filled print nothing.
        if (text != null && text.text != "")
        {
            Color color = text.color;
            // The colour must match exactly: (0, 1, x) prints " (green)" and (1, 0, x) prints "
            // (red)"; blue and alpha play no part.
            string mark = color.r == 0 && color.g == 1 ? " (green)" : color.r == 1 && color.g == 0 ? " (red)" : "";
            // Only <color…> and </color> tags are removed; other rich-text tags stay. Each CRLF
            // line break becomes " / " to keep the text on one output line.
            screen.AppendLine(Regex.Replace(text.text, "</?color[^>]*>", "").Replace("\r\n", " / ") + mark);
        }
        Sprite sprite = go.GetComponent<Image>()?.sprite;
        if (sprite != null)
        {
            screen.AppendLine("<" + go.name + " " + sprite.rect.width + "x" + sprite.rect.height + ">");
        }
        // The board and the level grid are printed by their own routines, so their children are
        // not also walked here.
        if (transform == gameManager.gamePanel.caoZuoPanRoot)
        {
            XieQiPan(screen);
        }
        else if (transform == grid)
        {
            XieGuanKa(screen);
        }
        else
        {
            foreach (Transform child in transform.children)
            {
                Xie(child, screen, anNiuList);
            }
        }
    }

    /// <summary>
    /// Six rows: "." a vanished tile, [n] a selected one, ☞ the tile the pointer shows.
    /// </summary>
    void XieQiPan(StringBuilder screen)
    {
        GamePanel gamePanel = gameManager.gamePanel;
        int pointed = -1;
        if (gamePanel.zhiDaoShouZhi.gameObject.activeInHierarchy)
        {
            // Each step in caoZuoList names two tiles: zhiDaoIndex / 2 picks the step and
            // zhiDaoIndex % 2 picks the tile, so index 3 is the second tile of step 1.
            pointed = gamePanel.gameLevelData.caoZuoList[gamePanel.zhiDaoIndex / 2].kuaiIndexList[gamePanel.zhiDaoIndex % 2];
        }
        for (int i = 0; i < gamePanel.kuaiItemList.Count; i++)
        {
            PreKuaiItem item = gamePanel.kuaiItemList[i];
            // An empty text means the tile is gone; an image with zero blue marks it as selected.
            string cell = item.kuaiText.text == "" ? "." : item.kuaiImage.color.b == 0 ? "[" + item.kuaiText.text + "]" : item.kuaiText.text;
            screen.Append((i == pointed ? "☞" + cell : cell).PadLeft(7));
            // Every sixth tile ends a row, so index 5 closes the first row and index 11 the
            // second.
            if (i % 6 == 5)
            {
                screen.AppendLine();
            }
        }
    }

    void XieGuanKa(StringBuilder screen)
    {
        GridLayoutGroup layout = grid.GetComponent<GridLayoutGroup>();
        // One row of the grid is 200 + 20 = 220 units high, so y = 440 gives row 2 and "scrolled
        // to level 9" (2 × 4 + 1). A negative y counts as row 0.
        int row = Math.Max(0, (int)Math.Round(grid.localPosition.y / (layout.cellSize.y + layout.spacing.y)));
        screen.AppendLine("levels (* cleared, ! no file), scrolled to level " + (row * layout.constraintCount + 1) + ":");
        for (int i = 0; i < grid.childCount; i++)
        {
            PreLevelItem item = grid.children[i].GetComponent<PreLevelItem>();
            Color color = item.levelBkImage.color;
            // Full red is tested first, so a colour with red 1 prints "!" even if its green is
            // also 1; otherwise green above red prints "*".
            screen.Append((item.levelText.text + (color.r == 1 ? "!" : color.g > color.r ? "*" : "")).PadLeft(5));
            // Twenty levels are printed per line.
            if (i % 20 == 19)
            {
                screen.AppendLine();
            }
        }
    }
}
