/*
 * Shows one recommended game with its icon and name, and opens its Android link when clicked. The
 * list downloads once per run into a static field from a remote text file. Each \r\n-separated
 * line holds name, icon file, App Store link and Android link, and the icons are then fetched one
 * by one. After loading, and on each later call, a random entry is shown; an empty list hides the
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TuiJianGame : MonoBehaviour {

    public Image gameIcon;
    public Text gameName;

    /// <summary>
    /// Static, so the download happens once per run. Null means not loaded yet; empty means the
    /// request failed or no line was valid.
    /// </summary>
    private static List<TuiJianData> tuiJianList;//推荐游戏列表
    private TuiJianData currentTuiJianData;
    private static bool isCloseTuiJian;
    private void Start() {
        // The icon and the name holder stay hidden until an entry is shown.
        gameIcon.gameObject.SetActive(false);
        gameName.transform.parent.gameObject.SetActive(false);
    }

    private void Update() {
    }

    /// <summary>
    /// 显示推荐游戏
    /// </summary>
    public void ShowTuiJianGame() {
        // The list stays null until the response arrives, so a call made during the first download
        // starts another download.
        if (tuiJianList == null) {
            StartCoroutine(LoadTuiJian());
        } else {
            if (tuiJianList.Count == 0) {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            gameIcon.gameObject.SetActive(true);
            gameName.transform.parent.gameObject.SetActive(true);

            currentTuiJianData = tuiJianList[CommonDefine.RandomInt(0, tuiJianList.Count - 1)];
            gameIcon.sprite = currentTuiJianData.gameIcon;
            // An entry whose icon download failed keeps a null sprite.
            gameName.text = currentTuiJianData.gameName + "已上线\r\n<点击下载>";
        }
    }

    IEnumerator LoadTuiJian() {
        WWW www = new WWW("https://recommend.example:8080/TuiJian/yfxc.txt");

        yield return www;

        // Set before the error check, so a failed request leaves an empty list and later calls
        // hide the panel instead of trying again.
        tuiJianList = new List<TuiJianData>();
        if (www.error == null) {
            List<string> tuiJianInfoList = new List<string>(www.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None));

            foreach (string tuiJianInfo in tuiJianInfoList) {
                TuiJianData tuiJianData = new TuiJianData();
                string[] infoArr = tuiJianInfo.Split(',');
                // Lines with fewer than four comma-separated fields, such as an empty last line,
                // are skipped, and extra fields are ignored.
                if (infoArr.Length < 4) {
                    continue;
                }
                tuiJianData.gameName = infoArr[0];
                string gameIconUrl = infoArr[1];

                tuiJianData.appstoreUrl = infoArr[2];
                tuiJianData.androidUrl = infoArr[3];
                // The previous request is disposed and the variable reused, so the icons download
                // one after another.
                www.Dispose();
                www = new WWW("https://recommend.example:8080/TuiJian/" + gameIconUrl);
                yield return www;

                if (www.error == null) {
                    Texture2D texture2D = www.texture;
                    tuiJianData.gameIcon = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
                }
                tuiJianList.Add(tuiJianData);
            }
            // Runs only after a successful list download. On error nothing is shown until the next
            // call.
            ShowTuiJianGame();
        }
        www.Dispose();
    }

    /// <summary>
    /// 推荐游戏点击
    /// </summary>
    public void OnTuiJianClick() {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        // Opens the Android link of the entry that was shown last.
        Application.OpenURL(currentTuiJianData.androidUrl);
        Umeng.Analytics.Event("999");
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 关闭推荐游戏
    /// </summary>
    public void OnCloseTuiJianClick() {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        gameObject.SetActive(false);
    }
}

public class TuiJianData {
    public string gameName;
    public Sprite gameIcon;
    public string appstoreUrl;
    public string androidUrl;
}
