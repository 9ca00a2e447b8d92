/*
 * Level button in the level grid. It shows its number, coloured green if the level is in the
 * passed list and grey otherwise. A click opens the game panel for that level and hides the start
 * panel, unless the level is too far ahead of progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreLevelItem : MonoBehaviour {

    //关卡
    public Image levelBkImage;
    public Text levelText;

    int currentLevel;

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// 设置关卡数据
    /// </summary>
    /// <param name="level"></param>
    public void SetLevelData(int level) {
        currentLevel = level;
        levelText.text = level.ToString();
        if (CommonDefine.passLevelList.Contains(level)) {
            levelBkImage.color = new Color(74f / 255f, 140f / 255f, 74f / 255f);
        } else {
            levelBkImage.color = new Color(130f / 255f, 130f / 255f, 130f / 255f);
        }
    }

    /// <summary>
    /// 点击关卡
    /// </summary>
    public void OnLevelClick() {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        int maxPassLevel = 0;
        foreach (int level in CommonDefine.passLevelList) {
            if (level > maxPassLevel) {
                maxPassLevel = level;
            }
        }

        // Outside edit mode, a level opens only if it is at most two beyond the highest passed
        // level. With 5 as the highest, levels up to 7 open, and 8 shows the prompt with "&"
        // replaced by 7. With nothing passed the highest is 0, so only levels 1 and 2 open.
        if (!GameManager.gameManagerInsta.isEditMode && currentLevel - maxPassLevel >= 3) {
            GameManager.gameManagerInsta.ShowPromptText(LocalizationManager.GetGameString(enStringEnum.LevelPrompt).Replace("&", (maxPassLevel + 2).ToString()), true);
            return;
        }

        GameManager.gameManagerInsta.startPanel.gameObject.SetActive(false);
        GameManager.gameManagerInsta.gamePanel.ShowPanel(currentLevel);
    }
}
