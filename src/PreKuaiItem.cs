/*
 * Grid tile that shows a number and has three looks: Null (white), Select (orange) and Hide
 * (transparent with no text). A tile becomes hidden when its number is set to 1. A click toggles
 * selection. Selecting a tile hands it to the game panel's CheckGameOver. While the guide pointer
 * is active, only the tile the current guide step names reacts, and each accepted click moves the
 * guide on.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreKuaiItem : MonoBehaviour {

    public Image kuaiImage;//方块图片
    public Text kuaiText;//方块数量

    [HideInInspector]
    public enKuaiStatus kuaiStatus;
    [HideInInspector]
    public int kuaiIndex;//在面板中的index
    [HideInInspector]
    public int kuaiNumber;//方块数量

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// 设置关卡数据
    /// </summary>
    /// <param name="kuaiIndex"></param>
    /// <param name="kuaiNumber"></param>
    public void SetKuaiData(int kuaiIndex, int kuaiNumber) {
        this.kuaiIndex = kuaiIndex;
        // The status is reset before the number is set, so RefreshNumber can still hide a tile
        // whose number is 1. In the reverse order the Null reset would show it again.
        RefreshStatus(enKuaiStatus.Null);
        RefreshNumber(kuaiNumber);
    }

    /// <summary>
    /// 刷新数量
    /// </summary>
    /// <param name="kuaiNumber"></param>
    public void RefreshNumber(int kuaiNumber) {
        this.kuaiNumber = kuaiNumber;
        kuaiText.text = kuaiNumber.ToString();
        // A number of 1 hides the tile. Nothing here shows it again when the number changes, so
        // only a later RefreshStatus or SetKuaiData does.
        if (kuaiNumber == 1) {
            RefreshStatus(enKuaiStatus.Hide);
        }
    }

    /// <summary>
    /// 刷新状态
    /// </summary>
    /// <param name="kuaiStatus"></param>
    public void RefreshStatus(enKuaiStatus kuaiStatus) {
        this.kuaiStatus = kuaiStatus;

        switch (kuaiStatus) {
            case enKuaiStatus.Null:
                kuaiImage.color = new Color(1, 1, 1, 1);
                kuaiText.text = kuaiNumber.ToString();
                break;
            case enKuaiStatus.Select:
                kuaiImage.color = new Color(1, 0.7f,0, 1);
                kuaiText.text = kuaiNumber.ToString();
                break;
            case enKuaiStatus.Hide:
                kuaiImage.color = new Color(1, 1, 1, 0);
                kuaiText.text = string.Empty;
                break;
        }
    }

    /// <summary>
    /// 点击
    /// </summary>
    public void OnKuaiClick() {
        //隐藏点击无效
        if (kuaiStatus == enKuaiStatus.Hide) {
            return;
        }
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();

        //引导中，只能点击正确的
        if (GameManager.gameManagerInsta.gamePanel.zhiDaoShouZhi.gameObject.activeInHierarchy) {
            // Each guide move takes two clicks: zhiDaoIndex / 2 picks the move, and zhiDaoIndex %
            // 2 picks its first or second tile. For example, index 3 means move 1, second tile.
            CaoZuoData caoZuoData = GameManager.gameManagerInsta.gamePanel.gameLevelData.caoZuoList[GameManager.gameManagerInsta.gamePanel.zhiDaoIndex / 2];
            if (GameManager.gameManagerInsta.gamePanel.kuaiItemList[caoZuoData.kuaiIndexList[GameManager.gameManagerInsta.gamePanel.zhiDaoIndex % 2]] != this) {
                return;
            }
        }

        // Clicking a selected tile deselects it and returns, so CheckGameOver and the guide step
        // run only when a tile becomes selected.
        if (kuaiStatus == enKuaiStatus.Select) {
            RefreshStatus(enKuaiStatus.Null);
            return;
        } else {
            RefreshStatus(enKuaiStatus.Select);
        }

        GameManager.gameManagerInsta.gamePanel.CheckGameOver(this);

        // Checked again after CheckGameOver. The guide moves on by one click and shows its next
        // hint.
        if (GameManager.gameManagerInsta.gamePanel.zhiDaoShouZhi.gameObject.activeInHierarchy) {
            GameManager.gameManagerInsta.gamePanel.zhiDaoIndex++;
            GameManager.gameManagerInsta.gamePanel.ShowZhiDao();
        }
    }
}
