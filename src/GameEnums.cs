/// <summary>
/// Ad kinds; AndroidAdController passes them to the Android side as "1" to "4" in this order.
/// </summary>
public enum enAdType
{
    Banner,
    Interstitial,
    Rewarded,
    FullScreenAd
}

/// <summary>
/// Distribution channel reported to analytics at start-up.
/// </summary>
public enum enChannelId
{
    HaoYouKuaiBao
}

/// <summary>
/// A tile is plain, picked by the player, or gone once it reaches 1.
/// </summary>
public enum enKuaiStatus
{
    Null,
    Select,
    Hide
}

/// <summary>
/// Keys of the strings that LocalizationManager fills.
/// </summary>
public enum enStringEnum
{
    MainMenuTitle,
    LevelPrompt,
    GameTitle,
    TargetFigure,
    GameOverTitle,
    UseTime,
    NextLevel,
    ReturnMainMenu,
    RestartGame,
    CancelPass,
    Prompt,
    GetPromptContent,
    Ok,
    Cancel,
    PromptFaile,
    PlayNoVideoPrompt,
    ZhiDaoTitle,
    ZhiDaoTitle1,
    ZhiDaoContent1,
    ZhiDaoContent1DianJi,
    Iknow,
    ClickKuai,
    ClickCeng,
    Tips,
    Start,
    Ceng,
    AutoPlayState
}
