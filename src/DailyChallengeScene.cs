using System;
using System.Collections.Generic;
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily challenge calendar: a month of day cells, month paging, total cups, play and trophy room.
/// Both daily scene IDs use it, each with its own view.
/// </summary>
public class DailyChallengeScene : MyUGUIScene
{
    private Text _txtMonth;
    private Text _txtTotalCup;
    private GameObject _days;
    private MyUGUIButton _btnPrev;
    private MyUGUIButton _btnNext;
    private MyUGUIButton _btnPlay;
    private MyUGUIButton _btnTrophy;

    private List<DayCell> _cells = new List<DayCell>();
    private DateTime _month;

    public DailyChallengeScene(ESceneID id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f)
        : base(id, prefabName, isInitWhenLoadScene, isHideHUD, fadeInDuration, fadeOutDuration)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        _txtMonth = MyUtilities.FindObject(GameObject, "TxtMonth").GetComponent<Text>();
        _txtTotalCup = MyUtilities.FindObject(GameObject, "TxtTotalCup").GetComponent<Text>();
        _days = MyUtilities.FindObject(GameObject, "Days");
        _btnPrev = MyUtilities.FindObject(GameObject, "BtnPrev").GetComponent<MyUGUIButton>();
        _btnNext = MyUtilities.FindObject(GameObject, "BtnNext").GetComponent<MyUGUIButton>();
        _btnPlay = MyUtilities.FindObject(GameObject, "BtnPlay").GetComponent<MyUGUIButton>();
        _btnTrophy = MyUtilities.FindObject(GameObject, "BtnTrophy").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        // Removed in OnUGUIExit so that coming back does not add a second handler.
        _btnPrev.onClick.AddListener(_OnClickPrev);
        _btnNext.onClick.AddListener(_OnClickNext);
        _btnPlay.onClick.AddListener(_OnClickPlay);
        _btnTrophy.onClick.AddListener(_OnClickTrophy);

        // The startup date until a game is played, then the day last played; an unset day is today.
        DateTime date = DayCell.IsSetFromDate ? DayCell.WinCellDate : DataManager.DateTimePlay;
        if (date == default(DateTime))
        {
            date = DateTime.Now;
        }
        DataManager.DateTimePlay = date.Date;
        _txtTotalCup.text = DataManager.TotalCup.ToString();
        ShowMonth(date);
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

        _btnPrev.onClick.RemoveAllListeners();
        _btnNext.onClick.RemoveAllListeners();
        _btnPlay.onClick.RemoveAllListeners();
        _btnTrophy.onClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
        MyUGUIManager.Instance.Back();
    }

    /// <summary>
    /// Returns the old cells to the pool and fills days with the month's cells, the cell of day d at
    /// index d - 1, in a seven-column grid starting on Sunday; sets the month's name. Shared with
    /// CalendarPopup.
    /// </summary>
    public static List<DayCell> FillMonth(GameObject days, Text txtMonth, DateTime month, List<DayCell> oldCells, DayCell.OnCellClickDelegate clickDelegate)
    {
        for (int i = 0; i < oldCells.Count; i++)
        {
            MyPoolManager.Instance.Return(oldCells[i].gameObject);
        }

        List<DayCell> cells = new List<DayCell>();
        DateTime today = DateTime.Now.Date;
        int offset = (int)new DateTime(month.Year, month.Month, 1).DayOfWeek;
        int daysInMonth = DateTime.DaysInMonth(month.Year, month.Month);
        for (int day = 1; day <= daysInMonth; day++)
        {
            GameObject go = MyPoolManager.Instance.Use(GameController.Instance.DayCellPoolName);
            go.transform.SetParent(days.transform, false);
            go.transform.localScale = Vector3.one;
            Vector2 size = go.GetComponent<RectTransform>().sizeDelta;
            int index = offset + day - 1;
            // Six rows at most, centred on the container.
            go.transform.localPosition = new Vector3((index % 7 - 3) * size.x, (2.5f - index / 7) * size.y, 0);
            go.SetActive(true);

            DayCell cell = go.GetComponent<DayCell>();
            DateTime date = new DateTime(month.Year, month.Month, day);
            cell.Year = month.Year;
            cell.Month = month.Month;
            cell.Day = day;
            cell.ClickDelegate = clickDelegate;
            // Normal first: a reused cell may still be selected or dimmed.
            cell.CellState = DayCell.ECellState.Normal;
            cell.UpdateState();
            if (DataManager.GetSpecialCrown(date) != 0)
            {
                cell.SetSpecialCrown();
            }
            // Dimmed last, because UpdateState resets the colour.
            if (date > today)
            {
                cell.CellState = DayCell.ECellState.Disable;
            }
            cells.Add(cell);
        }

        txtMonth.text = month.ToString("MMMM yyyy");
        return cells;
    }

    /// <summary>
    /// The first day from winDate up to today with no stored time; else the nearest such day before
    /// winDate in its month; else winDate.
    /// </summary>
    public static DateTime GetAvaiableDayAfterWin(DateTime winDate)
    {
        DateTime today = DateTime.Now.Date;
        for (DateTime day = winDate.Date; day <= today; day = day.AddDays(1))
        {
            if (DataManager.GetDateTimeTime(day) <= 0)
            {
                return day;
            }
        }
        for (DateTime day = winDate.Date.AddDays(-1); day.Month == winDate.Month; day = day.AddDays(-1))
        {
            if (DataManager.GetDateTimeTime(day) <= 0)
            {
                return day;
            }
        }
        return winDate;
    }

    /// <summary>
    /// Shows the month of the given date and selects DataManager.DateTimePlay when it is in it.
    /// </summary>
    private void ShowMonth(DateTime date)
    {
        _month = new DateTime(date.Year, date.Month, 1);
        // The old selection goes back to the pool with its month.
        DayCell.SelectedCell = null;
        _cells = FillMonth(_days, _txtMonth, _month, _cells, _OnClickCell);

        DateTime play = DataManager.DateTimePlay;
        if (play.Year == _month.Year && play.Month == _month.Month)
        {
            DayCell.SelectedCell = _cells[play.Day - 1];
            DayCell.SelectedCell.CellState = DayCell.ECellState.Selected;
        }

        DateTime first = DataManager.GetFirstDay();
        _btnPrev.interactable = _month > new DateTime(first.Year, first.Month, 1);
        _btnNext.interactable = _month < new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
    }

    private void _OnClickCell(DayCell cell)
    {
        DataManager.DateTimePlay = cell.GetDateTime;
    }

    private void _OnClickPrev()
    {
        ShowMonth(_month.AddMonths(-1));
    }

    private void _OnClickNext()
    {
        ShowMonth(_month.AddMonths(1));
    }

    private void _OnClickPlay()
    {
        DataManager.GameMode = DataManager.EGameMode.DailyChallenge;
        DataManager.CurrentLevel = -1;
        // A saved daily game of another day would be resumed in place of the selected day.
        GameStateData state = DataManager.GetGameState();
        if (state != null && state.GameMode == DataManager.EGameMode.DailyChallenge &&
            new DateTime(state.CurrentYear, state.CurrentMonth, state.CurrentDay) != DataManager.DateTimePlay.Date)
        {
            DataManager.ResetGameState();
        }
        // Same orientation rule as the main menu.
        if (MySoundManager.Instance.IsEnableRotate &&
            (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight))
        {
            MyUGUIManager.Instance.ShowScene(ESceneID.GamePlaySceneLandscape, false);
        }
        else
        {
            MyUGUIManager.Instance.ShowScene(ESceneID.GamePlayScene, false);
        }
    }

    private void _OnClickTrophy()
    {
        MyUGUIManager.Instance.ShowPopup(EPopupID.TrophyPopup);
    }
}
