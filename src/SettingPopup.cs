/*
 * Settings popup: Init finds the close button, the two toggle buttons and their On/Off labels.
 * Enter clears the callbacks, refreshes the labels and subscribes to the three buttons, and Exit
 * removes those listeners. Each toggle flips its setting and rewrites both labels through
 * UpdateToggles. Closing, by button or back key, runs the optional callback and then Hide.
 */
using System;
using MyClasses;
using MyClasses.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Settings: draw three cards and screen rotation, each a button showing On or Off.
/// </summary>
public class SettingPopup : MyUGUIPopup
{
    private MyUGUIButton _btnClose;
    private MyUGUIButton _btnMove3Card;
    private MyUGUIButton _btnRotate;
    private Text _txtMove3Card;
    private Text _txtRotate;

    private Action _onClickClose;
    private Action _onBackKey;

    public SettingPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id,
        prefabName, isFloat, isRepeatable)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        _btnClose = MyUtilities.FindObject(GameObject, "Close").GetComponent<MyUGUIButton>();
        _btnMove3Card = MyUtilities.FindObject(GameObject, "Move3Card/Toggle").GetComponent<MyUGUIButton>();
        _btnRotate = MyUtilities.FindObject(GameObject, "Rotate/Toggle").GetComponent<MyUGUIButton>();
        _txtMove3Card = MyUtilities.FindObject(GameObject, "Move3Card/Toggle/Text").GetComponent<Text>();
        _txtRotate = MyUtilities.FindObject(GameObject, "Rotate/Toggle/Text").GetComponent<Text>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        // The callbacks are cleared on every open: the menu opens this popup without setData.
        _onClickClose = null;
        _onBackKey = null;
        UpdateToggles();

        _btnClose.OnEventPointerClick.AddListener(_OnClickClose);
        _btnMove3Card.OnEventPointerClick.AddListener(_OnClickMove3Card);
        _btnRotate.OnEventPointerClick.AddListener(_OnClickRotate);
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

        _btnClose.OnEventPointerClick.RemoveAllListeners();
        _btnMove3Card.OnEventPointerClick.RemoveAllListeners();
        _btnRotate.OnEventPointerClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
        if (_onBackKey != null)
        {
            _onBackKey();
        }

        // Hide runs whether or not a callback is set. The callback runs first, while the popup is
        // still shown and its listeners are still attached.
        Hide();
    }

    private void _OnClickClose(PointerEventData arg0)
    {
        if (_onClickClose != null)
        {
            _onClickClose();
        }

        Hide();
    }

    private void _OnClickMove3Card(PointerEventData arg0)
    {
        DataManager.IsMove3Card = !DataManager.IsMove3Card;
        // The flag is flipped first, so SetMove3Card receives the new value: from On it gets
        // false, from Off it gets true.
        DataManager.SetMove3Card(DataManager.IsMove3Card);
        UpdateToggles();
    }

    /// <summary>
    /// Both flags are set: GameplayScene restores the sound manager's flag from DataManager after
    /// it locks the orientation.
    /// </summary>
    private void _OnClickRotate(PointerEventData arg0)
    {
        MySoundManager.Instance.IsEnableRotate = !MySoundManager.Instance.IsEnableRotate;
        DataManager.IsAllowRotate = MySoundManager.Instance.IsEnableRotate;
        UpdateToggles();
    }

    private void UpdateToggles()
    {
        // The rotate label reads the sound manager's flag, not DataManager.IsAllowRotate; the two
        // agree after _OnClickRotate, which copies one to the other.
        _txtMove3Card.text = DataManager.IsMove3Card ? "On" : "Off";
        _txtRotate.text = MySoundManager.Instance.IsEnableRotate ? "On" : "Off";
    }

    /// <summary>
    /// Call after ShowPopup. Either callback may be null.
    /// </summary>
    public void setData(Action callbackClose, Action callbackBackKey)
    {
        // Because OnUGUIEnter sets both callbacks to null, values stored here before Enter runs
        // are lost; they must be set after Enter for the current showing.
        _onClickClose = callbackClose;
        _onBackKey = callbackBackKey;
    }
}
