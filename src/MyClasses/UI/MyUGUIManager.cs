namespace MyClasses.UI
{
    /// <summary>
    /// All scene of this game
    /// </summary>
    public enum ESceneID
    {
        /// <summary>
        /// Values count up from 0 in the order listed. Inserting an entry mid-list renumbers every
        /// later one, including any integers already stored.
        /// </summary>
        MainMenuScene = 0,
        GamePlayScene,
        SelectLevelScene,
        DaillyChallengeScene,
        StartupScene,
        /// <summary>
        /// UILevel opens this one instead of GamePlayScene when rotation is on and the device is
        /// landscape.
        /// </summary>
        GamePlaySceneLandscape,
        ChangeSkinScene,
        DaillyChallengeSceneLandscape,
    }

    /// <summary>
    /// All popup of this game
    /// </summary>
    public enum EPopupID
    {
        Dialog0ButtonPopup = 0,
        Dialog1ButtonPopup,
        Dialog2ButtonsPopup,
        CustomPopup,
        WinningPopup,
        DailyPopup,
        RandomPopup,
        LevelDetailPopup,
        LosePopup,
        TutorialPopup,
        SettingPopup,
        TrophyPopup,
        RatingPopup,
        WinningResultPopup,
        PopupNotification,
    }

    /// <summary>
    /// duration of a toast
    /// </summary>
    public enum EToastDuration
    {
        /// <summary>
        /// Used as numbers, so Medium is twice Short.
        /// </summary>
        Short = 2,
        Medium = 4,
        Long = 6,
    }

    /// <summary>
    /// speed of a running text
    /// </summary>
    public enum ERunningTextSpeed
    {
        /// <summary>
        /// Normal is twice Slow and half Fast.
        /// </summary>
        Slow = 50,
        Normal = 100,
        Fast = 200,
    }
}
