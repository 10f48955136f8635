/*
 * Main menu scene whose seven buttons route the player elsewhere. Three buttons set
 * DataManager.GameMode and load the matching scene, two open popups, one loads the skin scene and
 * one opens an external link. Buttons are found by path under Mid and Bot/Dim in OnUGUIInit, and
 * their click listeners are added on enter and removed on exit. Each game-mode handler writes its
 * DataManager values before calling MyUGUIManager.Instance.ShowScene.
 */
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class MainMenuScene : MyUGUIScene
{
    private MyUGUIButton _btnRandom;
    private MyUGUIButton _btnWinning;
    private MyUGUIButton _btnDaily;
    private MyUGUIButton _btnMore;
    private MyUGUIButton _btnRate;
    private MyUGUIButton _btnTheme;
    private MyUGUIButton _btnSetting;

    public MainMenuScene(ESceneID id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f)
        : base(id, prefabName, isInitWhenLoadScene, isHideHUD, fadeInDuration, fadeOutDuration)
    {

    }


    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        _btnRandom = MyUtilities.FindObject(GameObject, "Mid/ButtonRandom").GetComponent<MyUGUIButton>();
        _btnWinning = MyUtilities.FindObject(GameObject, "Mid/ButtonWinning").GetComponent<MyUGUIButton>();
        _btnDaily = MyUtilities.FindObject(GameObject, "Mid/ButtonDaily").GetComponent<MyUGUIButton>();
        _btnMore = MyUtilities.FindObject(GameObject, "Bot/Dim/ButtonMore").GetComponent<MyUGUIButton>();
        _btnRate = MyUtilities.FindObject(GameObject, "Bot/Dim/ButtonRate").GetComponent<MyUGUIButton>();
        _btnTheme = MyUtilities.FindObject(GameObject, "Bot/Dim/ButtonTheme").GetComponent<MyUGUIButton>();
        _btnSetting = MyUtilities.FindObject(GameObject, "Bot/Dim/ButtonSetting").GetComponent<MyUGUIButton>();

    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        _btnRandom.OnEventPointerClick.AddListener(_OnClickRandom);
        _btnWinning.OnEventPointerClick.AddListener(_OnClickWinning);
        _btnDaily.OnEventPointerClick.AddListener(_OnClickDaily);
        _btnMore.OnEventPointerClick.AddListener(_OnClickMore);
        _btnRate.OnEventPointerClick.AddListener(_OnClickRate);
        _btnTheme.OnEventPointerClick.AddListener(_OnClickTheme);
        _btnSetting.OnEventPointerClick.AddListener(_OnClickSetting);
    }

    public override bool OnUGUIVisible()
    {
        return base.OnUGUIVisible();
    }

    public override void OnUGUIUpdate(float deltaTime)
    {

    }

    public override void OnUGUIExit()
    {
        base.OnUGUIExit();

        _btnRandom.OnEventPointerClick.RemoveAllListeners();
        _btnWinning.OnEventPointerClick.RemoveAllListeners();
        _btnDaily.OnEventPointerClick.RemoveAllListeners();
        _btnMore.OnEventPointerClick.RemoveAllListeners();
        _btnRate.OnEventPointerClick.RemoveAllListeners();
        _btnTheme.OnEventPointerClick.RemoveAllListeners();
        _btnSetting.OnEventPointerClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {

    }

    /// <summary>
    /// Random mode goes to the level selection scene instead of straight to play, and it leaves
    /// DataManager.CurrentLevel unchanged.
    /// </summary>
    private void _OnClickRandom(PointerEventData arg0)
    {
        DataManager.GameMode = DataManager.EGameMode.RandomShuffle;
        MyUGUIManager.Instance.ShowScene(ESceneID.SelectLevelScene, false);
    }

	/// <summary>
	/// Loads the landscape play scene only when the IsEnableRotate flag on MySoundManager.Instance
	/// is on and the device reports LandscapeLeft or LandscapeRight. Any other reading, such as
	/// Portrait, FaceUp or Unknown, or the flag being off, loads the portrait GamePlayScene.
	/// </summary>
	private void _OnClickWinning(PointerEventData arg0)
	{
		DataManager.GameMode = DataManager.EGameMode.WinningDeal;
		// CurrentLevel is set to -1 before the scene switch, unlike the random path, which keeps
		// its value.
		DataManager.CurrentLevel = -1;
		if (MySoundManager.Instance.IsEnableRotate) {
				if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
						MyUGUIManager.Instance.ShowScene (ESceneID.GamePlaySceneLandscape, false);
				} else {
						MyUGUIManager.Instance.ShowScene (ESceneID.GamePlayScene, false);
				}
		} else {
				MyUGUIManager.Instance.ShowScene (ESceneID.GamePlayScene, false);
		}

	}

	/// <summary>
	/// Follows the same orientation rule as _OnClickWinning, but sets DailyChallenge mode and
	/// chooses between the two daily challenge scenes.
	/// </summary>
	private void _OnClickDaily(PointerEventData arg0)
	{
		DataManager.GameMode = DataManager.EGameMode.DailyChallenge;
		DataManager.CurrentLevel = -1;
		if (MySoundManager.Instance.IsEnableRotate) {
				if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
						MyUGUIManager.Instance.ShowScene (ESceneID.DaillyChallengeSceneLandscape, false);
				} else {
						MyUGUIManager.Instance.ShowScene (ESceneID.DaillyChallengeScene, false);
				}
		} else {
				MyUGUIManager.Instance.ShowScene (ESceneID.DaillyChallengeScene, false);
		}
	}

    private void _OnClickMore(PointerEventData arg0)
    {
        // Opens whatever address DataManager.MoreGame holds through Application.OpenURL, without
        // changing scene.
        Application.OpenURL(DataManager.MoreGame);
    }

    private void _OnClickRate(PointerEventData arg0)
    {
        // Shows RatingPopup over the menu. That popup's Rate button is what sets
        // DataManager.IsRated.
        MyUGUIManager.Instance.ShowPopup(EPopupID.RatingPopup);
    }

    private void _OnClickTheme(PointerEventData arg0)
    {
        MyUGUIManager.Instance.ShowScene(ESceneID.ChangeSkinScene, false);
    }

    private void _OnClickSetting(PointerEventData arg0)
    {
        MyUGUIManager.Instance.ShowPopup(EPopupID.SettingPopup);
    }
}
