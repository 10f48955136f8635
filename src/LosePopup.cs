/*
 * A two-button popup that forwards each Replay or Continue click to a callback supplied through
 * setData and then hides itself. Buttons are looked up by name in OnUGUIInit, and their listeners
 * are attached on enter and cleared on exit. The popup keeps no state beyond the two callbacks.
 */
using System;
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class LosePopup : MyUGUIPopup
{
    private MyUGUIButton _btnReplay;
    private MyUGUIButton _btnContinue;


    private Action _onClickReplay;
    private Action _onClickContinue;

    public LosePopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id,
        prefabName, isFloat, isRepeatable)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        _btnReplay = MyUtilities.FindObject(GameObject, "Replay").GetComponent<MyUGUIButton>();
        _btnContinue = MyUtilities.FindObject(GameObject, "Continue").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        _btnReplay.OnEventPointerClick.AddListener(_OnClickReplay);
        _btnContinue.OnEventPointerClick.AddListener(_OnClickContinue);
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

        _btnReplay.OnEventPointerClick.RemoveAllListeners();
        _btnContinue.OnEventPointerClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
    }

    /// <summary>
    /// The callback runs first and Hide second, so the callback runs while the popup is still
    /// shown. A missing callback skips both the call and the log, but the popup still hides.
    /// </summary>
    private void _OnClickReplay(PointerEventData arg0)
    {
        if (_onClickReplay != null)
        {
            _onClickReplay();
            Debug.Log("_OnClickReplay");
        }
        Hide();
    }

    private void _OnClickContinue(PointerEventData arg0)
    {
        if (_onClickContinue != null)
        {
            _onClickContinue();
            Debug.Log("_OnClickContinue");
        }

        Hide();
    }

    /// <summary>
    /// This only stores the callbacks and touches no child objects, so it works before or after
    /// OnUGUIInit. The next click uses whatever callbacks were stored last.
    /// </summary>
    public void setData(Action callbackReplay, Action callbackContinue)
    {
        _onClickReplay = callbackReplay;
        _onClickContinue = callbackContinue;
    }
}
