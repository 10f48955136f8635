using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Theme scene. The rows Backgrounds, Backs and Faces hold one button per theme (Theme1, Theme2,
/// ...) showing that theme's picture; a tap sets that part's theme, which GameController saves.
/// </summary>
public class ChangeSkinScene : MyUGUIScene
{
    private MyUGUIButton[] _btnBackgrounds;
    private MyUGUIButton[] _btnBacks;
    private MyUGUIButton[] _btnFaces;

    public ChangeSkinScene(ESceneID id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f)
        : base(id, prefabName, isInitWhenLoadScene, isHideHUD, fadeInDuration, fadeOutDuration)
    {

    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        // The view needs a button for every theme from 1 to TotalTheme in each row.
        _btnBackgrounds = _FindButtons("Backgrounds");
        _btnBacks = _FindButtons("Backs");
        _btnFaces = _FindButtons("Faces");
        for (int i = 0; i < _btnBackgrounds.Length; i++)
        {
            _btnBackgrounds[i].GetComponent<Image>().sprite = GameController.Instance.GetBackground(i + 1);
            _btnBacks[i].GetComponent<Image>().sprite = GameController.Instance.GetCardBack(i + 1);
            // The ace of spades stands for the whole face theme.
            _btnFaces[i].GetComponent<Image>().sprite = GameController.Instance.GetCardTypeByNumber(1, 0, i + 1);
        }
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        // Removed in OnUGUIExit, so coming back does not register a click twice.
        for (int i = 0; i < _btnBackgrounds.Length; i++)
        {
            int theme = i + 1;
            _btnBackgrounds[i].OnEventPointerClick.AddListener((arg0) => { GameController.Instance.CurrentBGTheme = theme; _UpdateSelected(); });
            _btnBacks[i].OnEventPointerClick.AddListener((arg0) => { GameController.Instance.CurrentBackTheme = theme; _UpdateSelected(); });
            _btnFaces[i].OnEventPointerClick.AddListener((arg0) => { GameController.Instance.CurrentFrontTheme = theme; _UpdateSelected(); });
        }
        _UpdateSelected();
    }

    public override void OnUGUIExit()
    {
        base.OnUGUIExit();

        for (int i = 0; i < _btnBackgrounds.Length; i++)
        {
            _btnBackgrounds[i].OnEventPointerClick.RemoveAllListeners();
            _btnBacks[i].OnEventPointerClick.RemoveAllListeners();
            _btnFaces[i].OnEventPointerClick.RemoveAllListeners();
        }
    }

    public override void OnUGUIBackKey()
    {
        MyUGUIManager.Instance.Back();
    }

    private MyUGUIButton[] _FindButtons(string row)
    {
        MyUGUIButton[] buttons = new MyUGUIButton[GameController.Instance.TotalTheme];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i] = MyUtilities.FindObject(GameObject, row + "/Theme" + (i + 1)).GetComponent<MyUGUIButton>();
        }
        return buttons;
    }

    /// <summary>
    /// Shows the Selected mark of each row's current theme only.
    /// </summary>
    private void _UpdateSelected()
    {
        for (int i = 0; i < _btnBackgrounds.Length; i++)
        {
            MyUtilities.FindObject(_btnBackgrounds[i].gameObject, "Selected").SetActive(GameController.Instance.CurrentBGTheme == i + 1);
            MyUtilities.FindObject(_btnBacks[i].gameObject, "Selected").SetActive(GameController.Instance.CurrentBackTheme == i + 1);
            MyUtilities.FindObject(_btnFaces[i].gameObject, "Selected").SetActive(GameController.Instance.CurrentFrontTheme == i + 1);
        }
    }
}
