/*
 * Drives one level button: it reads the level number from the object's name, refreshes the lock
 * and star display from DataManager each time the button is enabled, and on click opens the
 * gameplay scene.
 */
using UnityEngine;
using UnityEngine.UI;

using MyClasses;
using MyClasses.UI;
using GoogleMobileAds.Api;

public class UILevel : MonoBehaviour
{
    public MyUGUIButton _btnLevel;
    public Text _txtLevel;
    public GameObject _goLock;
    public GameObject _goStar;
    public GameObject[] _goStars;
    public int _level;
    public LevelData _levelData;
    // Use this for initialization
    void Awake()
    {
        // Drops the first seven characters and the last one; "Level (12)" gives "12". Any name
        // that does not fit this pattern makes int.Parse throw.
        this._level = int.Parse(this.gameObject.name.Substring(7, this.gameObject.name.Length - 8));
        this._txtLevel.text = this._level.ToString();
        this._btnLevel.SetGrayMode(true, false);
        this._btnLevel.OnEventPointerClick.AddListener(_OnClickLevel);
    }
    void OnEnable()
    {
        // Levels up to and including MaxLevel are unlocked.
        bool isUnlock = this._level <= DataManager.MaxLevel;
        this._levelData = DataManager.GetLevelData(this._level);
        this._btnLevel.SetEnable(isUnlock);
        this._btnLevel.SetGray(!isUnlock);
        this._txtLevel.gameObject.SetActive(isUnlock);
        this._goLock.gameObject.SetActive(!isUnlock);
        this._goStar.SetActive(isUnlock);
        if (isUnlock)
        {
            int star = DataManager.GetLevelStar(this._level);
            // Needs at least three entries in _goStars; with a star count of 2, the first two
            // stars are shown.
            for (int i = 0; i < 3; i++)
            {
                this._goStars[i].SetActive((i < star));
            }
        }
    }
    private void _OnClickLevel(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // A level with no data ignores the click.
        if (this._levelData == null)
        {
            return;
        }
        DataManager.CurrentLevel = this._level;
        // The landscape scene opens only when rotation is enabled and the device is held
        // landscape; any other orientation opens portrait.
        if (MySoundManager.Instance.IsEnableRotate)
        {
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                MyUGUIManager.Instance.ShowScene(ESceneID.GamePlaySceneLandscape, false);
                return;
            }
        }
        MyUGUIManager.Instance.ShowScene(ESceneID.GamePlayScene, false);
    }
}
