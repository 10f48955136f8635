/*
 * Popup shown before a winning deal: Init finds the three best-time labels and the Play and Home
 * buttons. Enter subscribes to the buttons, and Exit removes the listeners so the reused instance
 * never stacks them. setData writes the times and stores the callbacks; each button calls its
 * callback, if any, then Hide, and the back key is ignored.
 */
using System;
using MyClasses;
using MyClasses.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The winning deal's opening popup: the three best times, and play and home buttons.
/// </summary>
public class WinningResultPopup : MyUGUIPopup
{
    private Text _txtTop1;
    private Text _txtTop2;
    private Text _txtTop3;
    private MyUGUIButton _btnPlay;
    private MyUGUIButton _btnHome;

    private Action _onClickPlay;
    private Action _onClickHome;

    public WinningResultPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(
        id, prefabName, isFloat, isRepeatable)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        // Every path must exist in the view; a missing one gives null from FindObject, and the
        // GetComponent call on that null throws.
        _txtTop1 = MyUtilities.FindObject(GameObject, "Top1").GetComponent<Text>();
        _txtTop2 = MyUtilities.FindObject(GameObject, "Top2").GetComponent<Text>();
        _txtTop3 = MyUtilities.FindObject(GameObject, "Top3").GetComponent<Text>();
        _btnPlay = MyUtilities.FindObject(GameObject, "Play").GetComponent<MyUGUIButton>();
        _btnHome = MyUtilities.FindObject(GameObject, "Home").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        _btnPlay.OnEventPointerClick.AddListener(_OnClickPlay);
        _btnHome.OnEventPointerClick.AddListener(_OnClickHome);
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

        _btnPlay.OnEventPointerClick.RemoveAllListeners();
        _btnHome.OnEventPointerClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
    }

    private void _OnClickPlay(PointerEventData arg0)
    {
        if (_onClickPlay != null)
        {
            _onClickPlay();
        }

        Hide();
    }

    private void _OnClickHome(PointerEventData arg0)
    {
        if (_onClickHome != null)
        {
            _onClickHome();
        }

        Hide();
    }

    /// <summary>
    /// Call after OnUGUIInit, since the text fields are found there.
    /// </summary>
    public void setData(string top1, string top2, string top3, Action callbackPlay, Action callbackHome)
    {
        // Either callback may be null, and the click handlers then only hide the popup. Nothing
        // clears them between showings, so they last until the next setData.
        _onClickPlay = callbackPlay;
        _onClickHome = callbackHome;
        _txtTop1.text = top1;
        _txtTop2.text = top2;
        _txtTop3.text = top3;
    }
}
