/*
 * Level selection panel, rebuilt each time it is enabled. It recreates one level button per level,
 * sizes the grid's height to the number of rows, shows the passed count and scrolls near the next
 * unpassed level. In edit mode it marks levels that have no data file in red. Outside edit mode,
 * on Chinese-language devices, it also asks the recommendation panel to show a game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartPanel : MonoBehaviour {

    //关卡
    public GameObject preLevelItem;
    public GridLayoutGroup grid;
    public Text passLevlText;

    //关卡列表
    List<PreLevelItem> levelItemList = new List<PreLevelItem>();

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
    private void OnEnable() {
        RefreshGameLevels();

        //显示没有关卡数据的关卡
        if (GameManager.gameManagerInsta.isEditMode) {
            for (int i = 0; i < levelItemList.Count; i++) {
                // A level n counts as having data when Resources/GameLevelDatas/n loads as a
                // TextAsset.
                TextAsset levelData = Resources.Load("GameLevelDatas/" + (i + 1)) as TextAsset;
                if (levelData == null) {
                    levelItemList[i].levelBkImage.color = Color.red;
                }
            }
        }

        //显示推荐的游戏
        if (!GameManager.gameManagerInsta.isEditMode && (Application.systemLanguage == SystemLanguage.Chinese ||
            Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)) {
            GameManager.gameManagerInsta.tuiJianGame.ShowTuiJianGame();
        }
    }
    #region 关卡
    /// <summary>
    /// 刷新关卡列表
    /// </summary>
    void RefreshGameLevels() {
        //删除之前关卡
        for (int i = 0; i < levelItemList.Count; i++) {
            // DestroyImmediate removes the old buttons at once, so grid.transform.childCount below
            // counts only the new ones. Destroy would keep them until the end of the frame.
            DestroyImmediate(levelItemList[i].gameObject);
        }
        levelItemList.Clear();

        //创建关卡
        for (int i = 1; i <= CommonDefine.sumLevel; i++) {
            PreLevelItem levelItem = Instantiate(preLevelItem, grid.transform).GetComponent<PreLevelItem>();
            levelItem.SetLevelData(i);
            levelItemList.Add(levelItem);
        }

        int gridChildCount = grid.transform.childCount;
        int gridConstraintCount = 4;
        // The row count is the ceiling of children / 4. For example, 10 buttons give (10 + 3) / 4
        // = 3 rows, so the height is 3 × cellSize.y + 3 plus 2 × spacing.y.
        float scrollHeight = (gridChildCount + gridConstraintCount - 1) / gridConstraintCount * grid.cellSize.y + 3;
        scrollHeight += ((gridChildCount + gridConstraintCount - 1) / gridConstraintCount - 1) * grid.spacing.y;

        grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, scrollHeight);

                         
        //设置通过关卡数量显示

        passLevlText.text = CommonDefine.passLevelList.Count + "/" + CommonDefine.sumLevel;
        int passMaxLevel = 0;
        foreach (int level in CommonDefine.passLevelList) {
            if (level > passMaxLevel) {
                passMaxLevel = level;
            }
        }
        // The row of the level after the highest passed is (max + 1) / constraintCount, and the
        // grid is offset by (row − 2) rows. For example, with 9 passed and 4 columns the row is 2
        // and the offset is 0.
        passMaxLevel += 1;
        int passLine = passMaxLevel / grid.constraintCount;
        grid.transform.localPosition = new Vector3(0, (passLine - 2) * (grid.cellSize.y + grid.spacing.y));
    }


    #endregion
}
