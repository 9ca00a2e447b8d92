/*
 * Holds the scene's panels and services and exposes itself through the static gameManagerInsta, so
 * Awake must run before other scripts call it. Start sets up analytics and ads, loads saved data
 * and opens the start panel. When GamePanel reports a cleared level, DoGameOver records it, and a
 * coroutine shows the result panel one second later, sometimes followed by a rating dialog or an
 * interstitial ad. ShowPromptText drives a single floating message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public bool isEditMode;
    public StartPanel startPanel;
    public GamePanel gamePanel;
    public EndPanel endPanel;
    public TuiJianGame tuiJianGame;
    public SoundManager soundManager;
    public CanvasScaler canvasScaler;
    public Text promptText;
    private Coroutine promptCoroutine;
    public static GameManager gameManagerInsta;
    /// <summary>
    /// Minimum seconds between interstitials; lastShowAdTime starts at 0, so the first ad needs at
    /// least 10 s of play time.
    /// </summary>
    float showAdTimeSpace = 10;
    float lastShowAdTime;

    void Awake()
    {
        gameManagerInsta = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Compares the screen with a 1080 × 1920 aspect: wider screens match height (1), others
        // match width (0); 1440 × 1920 gives 1440·1920 > 1080·1920, so height.
        if (Screen.width * 1920 > 1080 * Screen.height)
        {
            canvasScaler.matchWidthOrHeight = 1;
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 0;
        }
    }

    void Start()
    {
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", CommonDefine.channelId.ToString());

        AdController.adControllerInsta.InitAd(enAdType.Banner, "YOUR_AD_APP_ID", "YOUR_BANNER_AD_ID");
        AdController.adControllerInsta.InitAd(enAdType.Interstitial, "YOUR_AD_APP_ID", "YOUR_INTERSTITIAL_AD_ID");

        CommonDefine.InitGameData();

        soundManager.RefreshSoundButton(CommonDefine.GetSound());
        startPanel.gameObject.SetActive(true);
    }

    void Update()
    {
    }

    public void DoGameOver()
    {
        soundManager.PlaySuccessAudio();
        // A level is stored once even if it is cleared again.
        if (!CommonDefine.passLevelList.Contains(gamePanel.currentGameLevel))
        {
            CommonDefine.passLevelList.Add(gamePanel.currentGameLevel);
            CommonDefine.SavePassLevel();
        }

        gamePanel.gameEndBk.SetActive(true);
        StartCoroutine(ShowGameEndIe());
    }

    private IEnumerator ShowGameEndIe()
    {
        yield return new WaitForSeconds(1);

        endPanel.yongShiText.text = LocalizationManager.GetGameString(enStringEnum.UseTime) +
            CommonDefine.TimeToString(Time.time - gamePanel.startTime);

        endPanel.gameObject.SetActive(true);

        if (gamePanel.currentGameLevel == 10)
        {
            DialogController.ShowPingLun("YOUR_STORE_APP_ID", null);
        }

        // Interstitials are skipped on levels 1 and 2, within 10 s of the previous ad, and on
        // levels whose hint was unlocked.
        if (gamePanel.currentGameLevel > 2 && Time.time - lastShowAdTime >= showAdTimeSpace
            && !CommonDefine.yiJieSuoTiShiGuanKaList.Contains(gamePanel.currentGameLevel))
        {
            AdController.adControllerInsta.ShowInterstitialAd();
            lastShowAdTime = Time.time;
        }
    }

    public void ShowPromptText(string promptString, bool isError)
    {
        promptText.text = promptString;
        if (isError)
        {
            promptText.color = Color.red;
        }
        else
        {
            promptText.color = Color.green;
        }

        // Stopping the running animation restarts the new message from the bottom rather than
        // letting two coroutines move the same text.
        if (promptCoroutine != null)
        {
            StopCoroutine(promptCoroutine);
        }
        promptCoroutine = StartCoroutine(ShowPromptTextIe());
    }

    private IEnumerator ShowPromptTextIe()
    {
        promptText.gameObject.SetActive(true);
        promptText.transform.localPosition = Vector3.zero;
        Vector3 targetPosition = new Vector3(0, 200, 0);
        // It rises 200 units at 100 units per second, about two seconds, then hides.
        float moveSpeed = 100;
        while (promptText.transform.localPosition != targetPosition)
        {
            yield return new WaitForEndOfFrame();
            promptText.transform.localPosition = Vector3.MoveTowards(promptText.transform.localPosition, targetPosition, moveSpeed * Time.deltaTime);
        }
        promptText.gameObject.SetActive(false);
        promptCoroutine = null;
    }
}
