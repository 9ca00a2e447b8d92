/*
 * Runs one level on a 6 × 6 board of numbered blocks. ShowPanel loads the level's starting numbers
 * and solution steps from a Resources text file and builds the blocks. CheckGameOver receives the
 * clicked block; once two are selected, it divides both by their largest shared divisor above 1
 * and records the step for undo. The level ends when every block shows 1. gameLevelData is not
 * changed during play, so reset and the hint replay read from it, while edit mode generates levels
 * by multiplying random block pairs and writes them out as files.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePanel : MonoBehaviour
{
    public GameObject preKuaiItem;
    public Transform caoZuoPanRoot;
    public GameObject preGongYueShuItem;
    public GameObject closeSoundFlg;
    public GameObject gameEndBk;
    public Text currentLevelText;
    public GameObject saveGuanKaButtonGo;
    public GameObject shengChengGuanKaButtonGo;
    public Transform zhiDaoShouZhi;    
    public Text shouZhiText;
    public Text currentCengText;
    public Text tiShiText;
    public GameObject tiShiSelectGo;
    public GameObject startTiShiGo;
    public GameObject wanFaPanelGo;
    [HideInInspector]
    public List<PreKuaiItem> kuaiItemList = new List<PreKuaiItem>();
    [HideInInspector]
    public List<CaoZuoData> caoZuoList = new List<CaoZuoData>();
    private List<PreGongYueShuItem> gongYueShuList = new List<PreGongYueShuItem>();
    [HideInInspector]
    public int currentGameLevel;
    [HideInInspector]
    public GameLevelData gameLevelData;
    [HideInInspector]
    public float startTime;
    private Coroutine showZhiDaoCoroutine;
    /// <summary>
    /// Guide position: zhiDaoIndex / 2 is the step and zhiDaoIndex % 2 picks which of its two
    /// blocks the pointer shows, so 5 means the second block of the third step.
    /// </summary>
    [HideInInspector]
    public int zhiDaoIndex;
    /// <summary>
    /// The guide runs on levels up to this one until finishing it here saves the guide flag.
    /// </summary>
    public const int xinShouZhiDaoGuanKa = 2;
    [HideInInspector]
    public bool isTiShi;

    void Start()
    {        
        saveGuanKaButtonGo.SetActive(GameManager.gameManagerInsta.isEditMode);
        shengChengGuanKaButtonGo.SetActive(GameManager.gameManagerInsta.isEditMode);
    }

    void Update()
    {

    }

    /// <summary>
    /// Resets per-level state and rebuilds the board; then it either shows the rules panel on the
    /// very first visit, leaving the guide to OnWanFaQuRenClick, or starts the guide directly.
    /// </summary>
    public void ShowPanel(int currentGameLevel)
    {
        gameObject.SetActive(true);
        gameEndBk.SetActive(false);        

        this.currentGameLevel = currentGameLevel;
        currentLevelText.text = LocalizationManager.GetGameString(enStringEnum.GameTitle).Replace("&", currentGameLevel.ToString());

        caoZuoList.Clear();        

        isTiShi = false;
        tiShiText.text = LocalizationManager.GetGameString(enStringEnum.Prompt);
        RefreshTiShiTextColor();

        startTime = Time.time;

        //清除块
        foreach (var item in kuaiItemList)
        {
            Destroy(item.gameObject);
        }
        kuaiItemList.Clear();

        //清除公约数
        foreach (var item in gongYueShuList)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }            
        }
        gongYueShuList.Clear();

        //创建块
        gameLevelData = ReadGameLevelData(currentGameLevel);
        for (int i = 0; i < CommonDefine.caoZuoPanSize * CommonDefine.caoZuoPanSize; i++)
        {
            PreKuaiItem kuaiItem = Instantiate(preKuaiItem, caoZuoPanRoot).GetComponent<PreKuaiItem>();
            // In edit mode a level without stored steps starts with every block at 1 for the
            // generator; otherwise the file must supply at least 36 numbers.
            if (GameManager.gameManagerInsta.isEditMode && gameLevelData.caoZuoList.Count == 0)
            {
                kuaiItem.SetKuaiData(i, 1);
            }
            else
            {
                kuaiItem.SetKuaiData(i, gameLevelData.kuaiNumberList[i]);
            }            
            kuaiItemList.Add(kuaiItem);
        }

        zhiDaoIndex = 0;
        if (!CommonDefine.GetIsShowWanFa())
        {
            wanFaPanelGo.SetActive(true);
            CommonDefine.SaveIsShowWanFa();
        }
        else
        {
            ShowZhiDao();
        }
    }

    /// <summary>
    /// Line one holds the block numbers; line two holds comma-separated triples of index, index and
    /// factor, so "0,1,6" is one step on blocks 0 and 1 with factor 6. A missing file yields empty
    /// lists.
    /// </summary>
    private GameLevelData ReadGameLevelData(int currentGameLevel)
    {
        GameLevelData gameLevelData = new GameLevelData();
        TextAsset textAsset = Resources.Load("GameLevelDatas/" + currentGameLevel.ToString()) as TextAsset;
        if (textAsset != null)
        {
            // Lines are split only on "\r\n", as OnSaveGuanKaButtonClick writes them; line two's
            // entry count must be a multiple of three.
            string[] lines = textAsset.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
            string[] kuaiNumberStrings = lines[0].Split(CommonDefine.splitChar);
            string[] caoZuoStrings = lines[1].Split(CommonDefine.splitChar);
            foreach (var item in kuaiNumberStrings)
            {
                gameLevelData.kuaiNumberList.Add(int.Parse(item));
            }
            for (int i = 0; i < caoZuoStrings.Length; i += 3)
            {
                CaoZuoData caoZuoData = new CaoZuoData();
                caoZuoData.kuaiIndexList.Add(int.Parse(caoZuoStrings[i]));
                caoZuoData.kuaiIndexList.Add(int.Parse(caoZuoStrings[i + 1]));
                caoZuoData.beiLv = int.Parse(caoZuoStrings[i + 2]);
                gameLevelData.caoZuoList.Add(caoZuoData);
            }
        }        
        return gameLevelData;
    }

    public void CheckGameOver(PreKuaiItem clickKuaiItem)
    {
        List<PreKuaiItem> selectKuaiItemList = new List<PreKuaiItem>();
        foreach (var item in kuaiItemList)
        {
            if (item.kuaiStatus == enKuaiStatus.Select)
            {
                selectKuaiItemList.Add(item);
            }
        }
        // Nothing happens until a second block is selected.
        if (selectKuaiItemList.Count < 2)
        {
            return;
        }
        // Counts down from the larger number to the largest i above 1 that divides both: 12 and 18
        // start at 18 and stop at 6, becoming 2 and 3; for 4 and 9, or two 1s, the result stays 1.
        int maxNumber = selectKuaiItemList[0].kuaiNumber > selectKuaiItemList[1].kuaiNumber ? selectKuaiItemList[0].kuaiNumber : selectKuaiItemList[1].kuaiNumber;
        int gongYueShu = 1;
        for (int i = maxNumber; i > 1; i--)
        {
            if (selectKuaiItemList[0].kuaiNumber % i == 0 && selectKuaiItemList[1].kuaiNumber % i == 0)
            {
                gongYueShu = i;
                break;
            }
        }
        // Only the clicked block is deselected, so the first choice stays selected.
        if (gongYueShu == 1)
        {
            clickKuaiItem.RefreshStatus(enKuaiStatus.Null);
            GameManager.gameManagerInsta.ShowPromptText("无公约数，点击无效", true);
            return;
        }

        // Storing the indices and the divisor lets OnCheXiaoClick multiply the blocks back.
        CaoZuoData caoZuoData = new CaoZuoData();
        foreach (var item in selectKuaiItemList)
        {
            item.RefreshStatus(enKuaiStatus.Null);
            item.RefreshNumber(item.kuaiNumber / gongYueShu);
            caoZuoData.kuaiIndexList.Add(item.kuaiIndex);
        }
        caoZuoData.beiLv = gongYueShu;
        caoZuoList.Add(caoZuoData);

        foreach (var item in selectKuaiItemList)
        {
            PreGongYueShuItem gongYueShuItem = Instantiate(preGongYueShuItem, transform).GetComponent<PreGongYueShuItem>();
            gongYueShuItem.transform.position = item.transform.position;
            gongYueShuItem.ShowGongYueShu(gongYueShu);
            gongYueShuList.Add(gongYueShuItem);
        }

        // The level is cleared only once every block reads 1.
        foreach (var item in kuaiItemList)
        {
            if (item.kuaiNumber != 1)
            {
                return;
            }
        }
        GameManager.gameManagerInsta.DoGameOver();
    }

    /// <summary>
    /// A second click stops a running hint and falls back to the normal guide rules; otherwise an
    /// unlocked level replays its solution at once, and a locked one opens the offer dialog.
    /// </summary>
    public void OnTiShiClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        if (isTiShi)
        {
            isTiShi = false;
            tiShiText.text = LocalizationManager.GetGameString(enStringEnum.Prompt);
            ShowZhiDao();
            return;
        }

        if (CommonDefine.yiJieSuoTiShiGuanKaList.Contains(currentGameLevel))
        {
            ShowTiShi();
        }
        else
        {
            tiShiSelectGo.SetActive(true);
        }
    }

    private void ShowTiShi()
    {
        // The board is reset first because the hint steps start from the level's starting numbers.
        OnChongZhiClick();
        isTiShi = true;
        zhiDaoIndex = 0;
        ShowZhiDao();
    }

    private void RefreshTiShiTextColor()
    {
        if (CommonDefine.yiJieSuoTiShiGuanKaList.Contains(currentGameLevel))
        {
            tiShiText.color = Color.green;
        }
        else
        {
            tiShiText.color = Color.black;
        }
    }

    /// <summary>
    /// Edit-mode generator: for each level from 1 to 200 that has no file, it multiplies random
    /// block pairs on the current board, saves the result and rebuilds the board with ShowPanel(0)
    /// before moving on.
    /// </summary>
    public void OnShengChengGuanKaButtonClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        for (int level = 1; level <= CommonDefine.sumLevel; level++)
        {
            TextAsset textAsset = Resources.Load("GameLevelDatas/" + level.ToString()) as TextAsset;
            if (textAsset == null)
            {
                // Set so that OnSaveGuanKaButtonClick writes this level's file.
                currentGameLevel = level;

                int caoZuoCount = 0;
                int sumCaoZuoCount = 0;
                // The planned step count grows with the level: 5 at level 1, 12 at level 37 and 45
                // at level 200.
                caoZuoCount = 5 + level / 5;

                Dictionary<int, int> kuaiIndexDic = new Dictionary<int, int>();
                // Caps how many steps may touch one block: 1 up to level 3, 2 up to 20, 3 up to
                // 100 and 4 beyond; the initial 5 is always replaced.
                int maxCount = 5;
                if (level <= 3)
                {
                    maxCount = 1;
                }
                else if (level <= 20)
                {
                    maxCount = 2;
                }
                else if (level <= 100)
                {
                    maxCount = 3;
                }
                else
                {
                    maxCount = 4;
                }

                while (sumCaoZuoCount < caoZuoCount)
                {
                    int beiShu = CommonDefine.RandomInt(2, 9);
                    // Candidates still under the cap; this local list shadows the field, which is
                    // reached through this.
                    List<PreKuaiItem> kuaiItemList = new List<PreKuaiItem>();
                    for (int i = 0; i < this.kuaiItemList.Count; i++)
                    {
                        if (!kuaiIndexDic.ContainsKey(i) || kuaiIndexDic[i] < maxCount)
                        {
                            kuaiItemList.Add(this.kuaiItemList[i]);
                        }
                    }
                    // Stops early, with fewer steps than planned, if fewer than two blocks remain
                    // under the cap.
                    if (kuaiItemList.Count < 2)
                    {
                        break;
                    }
                    int indexA = CommonDefine.RandomInt(0, kuaiItemList.Count - 1);
                    PreKuaiItem kuaiItemA = kuaiItemList[indexA];
                    // Removing A before choosing B makes the two blocks distinct.
                    kuaiItemList.RemoveAt(indexA);
                    PreKuaiItem kuaiItemB = kuaiItemList[CommonDefine.RandomInt(0, kuaiItemList.Count - 1)];
                    if (kuaiIndexDic.ContainsKey(kuaiItemA.kuaiIndex))
                    {
                        kuaiIndexDic[kuaiItemA.kuaiIndex]++;
                    }
                    else
                    {
                        kuaiIndexDic.Add(kuaiItemA.kuaiIndex, 1);
                    }
                    if (kuaiIndexDic.ContainsKey(kuaiItemB.kuaiIndex))
                    {
                        kuaiIndexDic[kuaiItemB.kuaiIndex]++;
                    }
                    else
                    {
                        kuaiIndexDic.Add(kuaiItemB.kuaiIndex, 1);
                    }

                    // Multiplying both blocks by the same factor gives them a shared divisor the
                    // player can divide out.
                    kuaiItemA.RefreshNumber(kuaiItemA.kuaiNumber * beiShu);
                    kuaiItemB.RefreshNumber(kuaiItemB.kuaiNumber * beiShu);

                    CaoZuoData caoZuoData = new CaoZuoData();
                    caoZuoData.kuaiIndexList.Add(kuaiItemA.kuaiIndex);
                    caoZuoData.kuaiIndexList.Add(kuaiItemB.kuaiIndex);
                    caoZuoData.beiLv = beiShu;
                    this.caoZuoList.Add(caoZuoData);
                    sumCaoZuoCount++;
                }

                OnSaveGuanKaButtonClick();
                ShowPanel(0);
            }
        }
        GameManager.gameManagerInsta.ShowPromptText("成功生成" + CommonDefine.sumLevel + "关", false);
    }



    /// <summary>
    /// Writes the current block numbers and the recorded steps to this level's file under the
    /// project's Resources folder, replacing any existing file.
    /// </summary>
    public void OnSaveGuanKaButtonClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        if (caoZuoList.Count == 0)
        {
            GameManager.gameManagerInsta.ShowPromptText("没有生成关卡", true);
            return;
        }
        string kuaiNumberString = string.Empty;
        foreach (var item in this.kuaiItemList)
        {
            if (kuaiNumberString != string.Empty)
            {
                kuaiNumberString += CommonDefine.splitChar;
            }
            kuaiNumberString += item.kuaiNumber.ToString();
        }

        string caoZuoString = string.Empty;
        // Steps are written newest first, so the last multiplication becomes the first solution
        // step: recorded (3,7,2) then (3,10,5) produce "3,10,5,3,7,2". Only the first two indices
        // of each step are written.
        for (int i = caoZuoList.Count - 1; i >= 0; i--)
        {
            if (caoZuoString != string.Empty)
            {
                caoZuoString += CommonDefine.splitChar;
            }
            caoZuoString += caoZuoList[i].kuaiIndexList[0] + "" + CommonDefine.splitChar + caoZuoList[i].kuaiIndexList[1] + "" + CommonDefine.splitChar + caoZuoList[i].beiLv;
        }

        CommonDefine.WriteFile(kuaiNumberString + "\r\n" + caoZuoString,
            Application.dataPath + "/Resources/GameLevelDatas/" + currentGameLevel + ".txt");
    }

    public void OnHomeButtonClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        gameObject.SetActive(false);
        GameManager.gameManagerInsta.startPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Restores every block to its starting number and forgets all applied steps.
    /// </summary>
    public void OnChongZhiClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        caoZuoList.Clear();
        for (int i = 0; i < kuaiItemList.Count; i++)
        {
            kuaiItemList[i].SetKuaiData(i, gameLevelData.kuaiNumberList[i]);
        }
    }

    /// <summary>
    /// Undoes the newest step by multiplying its blocks back by its factor, so a 2 becomes 6 when
    /// the factor was 3, and clears any half-made selection.
    /// </summary>
    public void OnCheXiaoClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        if (caoZuoList.Count == 0)
        {
            return;
        }
        CaoZuoData caoZuoData = caoZuoList[caoZuoList.Count - 1];
        foreach (var item in caoZuoData.kuaiIndexList)
        {
            kuaiItemList[item].SetKuaiData(item, kuaiItemList[item].kuaiNumber * caoZuoData.beiLv);
        }
        foreach (var item in kuaiItemList)
        {
            if (item.kuaiStatus == enKuaiStatus.Select)
            {
                item.RefreshStatus(enKuaiStatus.Null);
            }
        }
        caoZuoList.RemoveAt(caoZuoList.Count - 1);
    }

    public void OnSoundClick()
    {
        // Toggles the sound by passing the opposite of the stored setting.
        GameManager.gameManagerInsta.soundManager.RefreshSoundButton(!CommonDefine.GetSound());
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
    }

    /// <summary>
    /// Stops any pointer animation, then decides whether to show the next one. In hint mode the
    /// label shows step/total plus fixed text, or returns to its normal text after the last step.
    /// Outside hint mode the guide runs only on levels up to 2 and only until the guide flag is
    /// saved.
    /// </summary>
    public void ShowZhiDao()
    {
        zhiDaoShouZhi.gameObject.SetActive(false);
        if (showZhiDaoCoroutine != null)
        {
            StopCoroutine(showZhiDaoCoroutine);
        }
        showZhiDaoCoroutine = null;

        if (isTiShi)
        {
            if ((zhiDaoIndex / 2) == gameLevelData.caoZuoList.Count)
            {
                tiShiText.text = LocalizationManager.GetGameString(enStringEnum.Prompt);
            }
            else
            {
                tiShiText.text = (zhiDaoIndex / 2 + 1) + "/" + gameLevelData.caoZuoList.Count + "\r\n点击停止";
            }
        }
        else if(currentGameLevel > xinShouZhiDaoGuanKa || CommonDefine.GetIsZhiDao())
        {
            return;
        }

        // Past the last step, finishing the guide on level 2 saves the flag, so the guide no
        // longer appears.
        if ((zhiDaoIndex / 2) >= gameLevelData.caoZuoList.Count)
        {
            if (currentGameLevel == xinShouZhiDaoGuanKa)
            {
                CommonDefine.SaveIsZhiDao();
            }
            return;
        }
        showZhiDaoCoroutine = StartCoroutine(ShowZhiDaoIe());
    }

    private IEnumerator ShowZhiDaoIe()
    {
        zhiDaoShouZhi.gameObject.SetActive(true);
        CaoZuoData caoZuoData = gameLevelData.caoZuoList[zhiDaoIndex / 2];
        // The pointer is placed at offset (30, -140, 0) from the target block; after one frame it
        // moves back under the panel, and SetParent keeps its world position.
        zhiDaoShouZhi.SetParent(kuaiItemList[caoZuoData.kuaiIndexList[zhiDaoIndex % 2]].transform);
        zhiDaoShouZhi.transform.localPosition = Vector3.zero - new Vector3(-30, 140, 0);
        yield return new WaitForEndOfFrame();
        zhiDaoShouZhi.SetParent(transform);

        Vector3 startPosition = new Vector3(zhiDaoShouZhi.localPosition.x, zhiDaoShouZhi.localPosition.y, 0);
        // The pointer rises 20 units at 30 units per second, about 0.67 s, pauses 0.1 s and snaps
        // back, repeating until ShowZhiDao stops the coroutine.
        Vector3 endPosition = startPosition + new Vector3(0, 20, 0);
        Vector3 targetPosition = endPosition;
        zhiDaoShouZhi.localPosition = startPosition;
        float speed = 30;
        while (true)
        {
            zhiDaoShouZhi.localPosition = Vector3.MoveTowards(zhiDaoShouZhi.localPosition, targetPosition, speed * Time.deltaTime);
            if (zhiDaoShouZhi.localPosition == targetPosition)
            {
                yield return new WaitForSeconds(0.1f);
                zhiDaoShouZhi.localPosition = startPosition;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Closes the offer and requests a rewarded video; a reward opens the start-hint dialog, while
    /// refusal or no available video shows a prompt.
    /// </summary>
    public void OnCommitTiShiClick()
    {
        OnQuXiaoTiShiClick();
        AdController.adControllerInsta.ShowRewardBasedVideoAd(new AdCallBack(DoUserReward),
            new AdCallBack(DoNoUserReward), new AdCallBack(DoNoRewardVideoAd));
    }

    public void DoUserReward()
    {
        startTiShiGo.SetActive(true);
    }

    public void DoNoUserReward()
    {
        GameManager.gameManagerInsta.ShowPromptText(LocalizationManager.GetGameString(enStringEnum.PromptFaile), true);
    }

    public void DoNoRewardVideoAd()
    {
        GameManager.gameManagerInsta.ShowPromptText(LocalizationManager.GetGameString(enStringEnum.PlayNoVideoPrompt), true);
    }

    public void OnQuXiaoTiShiClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        tiShiSelectGo.SetActive(false);
    }

    /// <summary>
    /// Unlocks the hint for this level permanently, which also keeps interstitials off on it, and
    /// then starts the replay.
    /// </summary>
    public void OnStartTiShiClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        startTiShiGo.SetActive(false);
        if (!CommonDefine.yiJieSuoTiShiGuanKaList.Contains(currentGameLevel))
        {
            CommonDefine.yiJieSuoTiShiGuanKaList.Add(currentGameLevel);
            CommonDefine.SaveYiJieSuoTiShiGuanKa();
            RefreshTiShiTextColor();
        }
        ShowTiShi();
    }

    public void OnWanFaClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        wanFaPanelGo.SetActive(true);
    }

    /// <summary>
    /// Closing the rules panel starts the guide that ShowPanel held back on the first visit.
    /// </summary>
    public void OnWanFaQuRenClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        wanFaPanelGo.SetActive(false);
        ShowZhiDao();
    }
}
