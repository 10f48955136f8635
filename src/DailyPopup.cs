/*
 * Shows a popup that reports the cup count for the month of DataManager.DateTimePlay as either a
 * cup message or the default content text. The owner calls setData to pass a date string and two
 * callbacks. Clicking Menu or Daily runs the matching callback, if one is set, and then hides the
 * popup. Child objects are looked up once in OnUGUIInit, and click listeners are attached on each
 * enter and cleared on exit. A 1.5-second timer is recreated on every entry and advanced each
 * update.
 */
using System;
using MyClasses;
using MyClasses.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DailyPopup : MyUGUIPopup
{
    private Text _txtContent;
    private Text _txtContentDaily;
    private Text _txtDate;
    private MyUGUIButton _btnMenu;
    private MyUGUIButton _btnDaily;

    private Action _onClickMenu;
    private Action _onClickDaily;

    /// <summary>
    /// Created in OnUGUIEnter, so OnUGUIUpdate depends on enter having run first, or this is still
    /// null.
    /// </summary>
    private MyTimer timer;

    public DailyPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id,
        prefabName, isFloat, isRepeatable)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        // These are lookups by child name, and setData writes to the fields they fill, so setData
        // must be called after OnUGUIInit has run.
        _txtContent = MyUtilities.FindObject(GameObject, "Content").GetComponent<Text>();
        _txtContentDaily = MyUtilities.FindObject(GameObject, "ContentDaily").GetComponent<Text>();
        _txtDate = MyUtilities.FindObject(GameObject, "Date").GetComponent<Text>();

        _btnMenu = MyUtilities.FindObject(GameObject, "Menu").GetComponent<MyUGUIButton>();
        _btnDaily = MyUtilities.FindObject(GameObject, "Daily").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        timer = new MyTimer(1.5f);

        _btnMenu.OnEventPointerClick.AddListener(_OnClickMenu);
        _btnDaily.OnEventPointerClick.AddListener(_OnClickDaily);

        DateTime time = DataManager.DateTimePlay;
        // Gold needs one cup for every day of the month, so the target is 28 to 31 depending on
        // the month and on leap years.
        int daysInMonth = DateTime.DaysInMonth(time.Year, time.Month);
        int cupCount = DataManager.GetTotalCup(time.Year, time.Month);

        // Both texts are hidden first so that exactly one is visible after the branch below, even
        // if an earlier showing left the other one on.
        _txtContent.gameObject.SetActive(false);
        _txtContentDaily.gameObject.SetActive(false);

        // The checks run in order and match exact counts. In a 30-day month, 30 cups shows gold,
        // 20 shows silver and 10 shows copper, while 15 or 25 falls through to the default
        // content.
        if (cupCount == daysInMonth)
        {
            _txtContentDaily.text = "Congratulation!\n You got gold cup";
            _txtContentDaily.gameObject.SetActive(true);
        }
        else if (cupCount == 20)
        {
            _txtContentDaily.text = "Congratulation!\n You got silver cup";
            _txtContentDaily.gameObject.SetActive(true);
        }
        else if (cupCount == 10)
        {
            _txtContentDaily.text = "Congratulation! \n You got copper cup";
            _txtContentDaily.gameObject.SetActive(true);
        }
        else
        {
            _txtContent.gameObject.SetActive(true);
        }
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

        _btnMenu.OnEventPointerClick.RemoveAllListeners();
        _btnDaily.OnEventPointerClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
    }

    /// <summary>
    /// Runs the caller's callback if one was given, then hides the popup either way.
    /// </summary>
    private void _OnClickMenu(PointerEventData arg0)
    {
        if (_onClickMenu != null)
        {
            _onClickMenu();
        }

        Hide();
    }

    private void _OnClickDaily(PointerEventData arg0)
    {
        if (_onClickDaily != null)
        {
            _onClickDaily();
        }
        Hide();
    }

    /// <summary>
    /// Replaces any callbacks from an earlier call. Passing null for one makes its button only hide
    /// the popup.
    /// </summary>
    public void setData(string date, Action callbackMenu, Action callbackDaily)
    {
        _onClickMenu = callbackMenu;
        _onClickDaily = callbackDaily;
        _txtDate.text = date;
    }
}
