/*
 * Result screen shown after a level is cleared; each button sends the player back into GamePanel
 * or to the start panel through the shared GameManager instance, then hides this panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndPanel : MonoBehaviour
{
    public Text yongShiText;
    public GameObject nextLevelButtonGo;
    public GameObject chongZhiButtonGo;
    public GameObject weiXinGo;  

    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        // Next level is offered below level 200; on level 200, 201 > 200, so only the
        // progress-reset button shows.
        nextLevelButtonGo.SetActive(GameManager.gameManagerInsta.gamePanel.currentGameLevel + 1 <= CommonDefine.sumLevel);
        chongZhiButtonGo.SetActive(!nextLevelButtonGo.activeSelf);

        weiXinGo.SetActive(false);
        // The extra object appears only under Chinese system languages and only on every tenth
        // level.
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified
            || Application.systemLanguage == SystemLanguage.ChineseTraditional
            || Application.systemLanguage == SystemLanguage.Chinese)
        {
            weiXinGo.SetActive(GameManager.gameManagerInsta.gamePanel.currentGameLevel %10 == 0);
        }
    }

    public void OnRestartButtonClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        GameManager.gameManagerInsta.gamePanel.ShowPanel(GameManager.gameManagerInsta.gamePanel.currentGameLevel);
        gameObject.SetActive(false);
    }

    public void OnNextLevelButtonClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        GameManager.gameManagerInsta.gamePanel.ShowPanel(GameManager.gameManagerInsta.gamePanel.currentGameLevel + 1);
        gameObject.SetActive(false);
    }

    public void OnFanHuiZhuYeClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        GameManager.gameManagerInsta.gamePanel.gameObject.SetActive(false);
        GameManager.gameManagerInsta.startPanel.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing and saving the empty list deletes the stored progress key before play restarts at
    /// level 1.
    /// </summary>
    public void OnChongZhiJinDuClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        CommonDefine.passLevelList.Clear();
        CommonDefine.SavePassLevel();

        GameManager.gameManagerInsta.gamePanel.ShowPanel(1);
        gameObject.SetActive(false);
    }
}
