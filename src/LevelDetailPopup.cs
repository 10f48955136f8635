/*
 * Shows a level label and three star requirement texts, with Close and Play buttons whose
 * callbacks the caller supplies through setData. Child texts and buttons are found by name once in
 * OnUGUIInit, so setData must follow initialisation. Click listeners are added on each enter and
 * cleared on exit, so the buttons respond only while the popup is entered. Either button runs its
 * callback, if set, and then hides the popup.
 */
using System;
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelDetailPopup : MyUGUIPopup
{
    private Text _txtLevel;
    private Text _textRequireStar1;
    private Text _textRequireStar2;
    private Text _textRequireStar3;
    private MyUGUIButton _btnClose;
    private MyUGUIButton _btnPlay;

    private Action _onClickClose;
    private Action _onClickPlay;

    public LevelDetailPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id,
        prefabName, isFloat, isRepeatable)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        _txtLevel = MyUtilities.FindObject(GameObject, "Level").GetComponent<Text>();
        _textRequireStar1 = MyUtilities.FindObject(GameObject, "RequireStar1").GetComponent<Text>();
        _textRequireStar2 = MyUtilities.FindObject(GameObject, "RequireStar2").GetComponent<Text>();
        _textRequireStar3 = MyUtilities.FindObject(GameObject, "RequireStar3").GetComponent<Text>();
        _btnClose = MyUtilities.FindObject(GameObject, "Close").GetComponent<MyUGUIButton>();
        _btnPlay = MyUtilities.FindObject(GameObject, "Play").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        _btnClose.OnEventPointerClick.AddListener(_OnClickClose);
        _btnPlay.OnEventPointerClick.AddListener(_OnClickPlay);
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

        // Undoes the AddListener calls made in OnUGUIEnter, keeping adds and removals paired
        // across repeated showings of the popup.
        _btnClose.OnEventPointerClick.RemoveAllListeners();
        _btnPlay.OnEventPointerClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
    }

    /// <summary>
    /// The log line sits inside the null check, so it is written only when a close callback was
    /// supplied. The popup hides in both cases.
    /// </summary>
    private void _OnClickClose(PointerEventData arg0)
    {
        if (_onClickClose != null)
        {
            _onClickClose();
            Debug.Log("_OnClickClose");
        }
        Hide();
    }

    private void _OnClickPlay(PointerEventData arg0)
    {
        if (_onClickPlay != null)
        {
            _onClickPlay();
            Debug.Log("_OnClickPlay");
        }

        Hide();
    }

    /// <summary>
    /// All three requirement strings are written exactly as given, with no formatting. The
    /// callbacks replace those from any earlier call.
    /// </summary>
    public void setData(string level, string require1, string require2, string require3, Action callbackClose,
        Action callbackPlay)
    {
        _onClickClose = callbackClose;
        _onClickPlay = callbackPlay;
        _txtLevel.text = level;
        _textRequireStar1.text = require1;
        _textRequireStar2.text = require2;
        _textRequireStar3.text = require3;
    }
}
