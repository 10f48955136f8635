/*
 * Shows up to three star icons, a level label, a time and a best time, with Replay and Next
 * buttons. The caller passes all of these through setData, which must run after OnUGUIInit because
 * it writes to the objects found there. Clicks run the stored callback, if any, and then hide the
 * popup. Listeners live from enter to exit. A 1.5-second timer is recreated on every entry and
 * advanced in OnUGUIUpdate.
 */
using System;
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RandomPopup : MyUGUIPopup
{
    /// <summary>
    /// These are the Star children inside each StarBlank holder, so toggling them leaves the
    /// holders themselves visible.
    /// </summary>
    private GameObject star1;
    private GameObject star2;
    private GameObject star3;
    private Text _txtLevel;
    private Text _txtTime;
    private Text _txtBestTime;
    private MyUGUIButton _btnReplay;
    private MyUGUIButton _btnNext;

    private Action _onClickReplay;
    private Action _onClickNext;

    private MyTimer timer;

    public RandomPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id,
        prefabName, isFloat, isRepeatable)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        star1 = MyUtilities.FindObject(GameObject, "StarBlank (1)/Star");
        star2 = MyUtilities.FindObject(GameObject, "StarBlank (2)/Star");
        star3 = MyUtilities.FindObject(GameObject, "StarBlank (3)/Star");
        _txtLevel = MyUtilities.FindObject(GameObject, "Level").GetComponent<Text>();
        _txtTime = MyUtilities.FindObject(GameObject, "Time").GetComponent<Text>();
        _txtBestTime = MyUtilities.FindObject(GameObject, "BestTime").GetComponent<Text>();
        _btnReplay = MyUtilities.FindObject(GameObject, "Replay").GetComponent<MyUGUIButton>();
        _btnNext = MyUtilities.FindObject(GameObject, "Next").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        // A new timer on each entry restarts the 1.5-second count every time the popup is shown.
        // OnUGUIUpdate reads this timer, so it depends on this line having run.
        timer = new MyTimer(1.5f);

        _btnReplay.OnEventPointerClick.AddListener(_OnClickReplay);
        _btnNext.OnEventPointerClick.AddListener(_OnClickNext);
    }

    public override bool OnUGUIVisible()
    {
        return base.OnUGUIVisible();
    }

    public override void OnUGUIUpdate(float deltaTime)
    {
        timer.Update(deltaTime);

        if (timer.IsJustDone())
        {
        }
    }

    public override void OnUGUIExit()
    {
        base.OnUGUIExit();

        _btnReplay.OnEventPointerClick.RemoveAllListeners();
        _btnNext.OnEventPointerClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
    }

    private void _OnClickReplay(PointerEventData arg0)
    {
        if (_onClickReplay != null)
        {
            _onClickReplay();
            Debug.Log("_OnClickReplay");
        }

        Hide();
    }

    private void _OnClickNext(PointerEventData arg0)
    {
        if (_onClickNext != null)
        {
            _onClickNext();
            Debug.Log("_OnClickNext");
        }
        Hide();
    }

    public void setData(int starCount, string level, string time, string bestTime, Action callbackReplay,
        Action callbackNext)
    {
        _onClickReplay = callbackReplay;
        _onClickNext = callbackNext;

        // All stars are cleared first so that a popup reused with a lower count does not keep
        // stars lit from a previous call.
        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);

        // Stars fill cumulatively: 2 lights star1 and star2 and leaves star3 off. A count of 0, a
        // negative value or anything above 3 matches no case and leaves all three off.
        switch (starCount)
        {
            case 1:
                star1.SetActive(true);
                break;
            case 2:
                star1.SetActive(true);
                star2.SetActive(true);

                break;
            case 3:
                star1.SetActive(true);
                star2.SetActive(true);
                star3.SetActive(true);
                break;
        }

        // The strings are shown as given, so any formatting of the times is up to the caller.
        _txtLevel.text = level;
        _txtTime.text = time;
        _txtBestTime.text = bestTime;
    }
}
