using UnityEngine;
using System;
using UnityEngine.UI;
using MyClasses;
using MyClasses.UI;
using DG.Tweening;

/// <summary>
/// A calendar day cell for the daily challenge; it holds its own date and shows it as normal,
/// selected, disabled, solved (crown) or special crown.
/// </summary>
public class DayCell : MonoBehaviour {
    // Events
    public delegate void OnCellClickDelegate(DayCell cell);

    // Memembers
    public enum ECellState {
        Normal,
        Selected,
        Disable
    }

    [SerializeField]
    Image Background;

    [SerializeField]
    Image BackgroundSelected;

    [SerializeField]
    Text TxtNumber;

    OnCellClickDelegate _clickDelegate;
    ECellState _cellState;
    int _day;
    int _month;
    int _year;
    /// <summary>
    /// Shared across all cells so that clicking one cell can reset the previous one; only one cell
    /// is ever in the Selected state through OnClicked.
    /// </summary>
    public static DayCell SelectedCell;
    /// <summary>
    /// Set month's info from Date time or previous, next month
    /// </summary>
    public static bool IsSetFromDate = true;
    public static DateTime WinCellDate;

    public bool IsSolved {
        get;
        set;
    }

    /// <summary>
    /// Gets the click delegate.
    /// </summary>
    /// <value>The click delegate.</value>
    public OnCellClickDelegate ClickDelegate {
        set {
            _clickDelegate = value;
        }

        get {
            return _clickDelegate;
        }
    }

    /// <summary>
    /// Gets or sets the state of the cell.
    /// </summary>
    /// <value>The state of the cell.</value>
    public ECellState CellState {
        set {
            _cellState = value;
            OnStateChanged();
        }

        get {
            return _cellState;
        }
    }

    /// <summary>
    /// Gets or sets the day.
    /// </summary>
    /// <value>The day.</value>
    public int Day {
        set {
            _day = value;
            TxtNumber.text = _day.ToString();
        }

        get {
            return _day;
        }
    }

    /// <summary>
    /// Gets or sets the month.
    /// </summary>
    /// <value>The month.</value>
    public int Month {
        set {
            _month = value;
        }

        get {
            return _month;
        }
    }

    /// <summary>
    /// Gets or sets the year.
    /// </summary>
    /// <value>The year.</value>
    public int Year {
        set {
            _year = value;
        }

        get {
            return _year;
        }
    }

    /// <summary>
    /// Throws if Year, Month and Day do not form a valid date, for example while they still hold
    /// their default zero values.
    /// </summary>
    public DateTime GetDateTime {
        get {
            DateTime date = new DateTime(Year, Month, Day);
            return date;
        }
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Ons the state changed.
    /// </summary>
    void OnStateChanged() {
        // Disable only darkens the background and leaves the selected overlay as it was, so a cell
        // that was Selected keeps its overlay unless it is set back to Normal first.
        switch (_cellState) {
            case ECellState.Normal:
                Background.gameObject.SetActive(true);
                BackgroundSelected.gameObject.SetActive(false);
                Background.color = Color.white;
                break;

            case ECellState.Disable:
                // Half-transparent black (alpha about 128/255) dims the cell to show it cannot be
                // played.
                Background.color = new Color(0, 0, 0, 0.5019608f);
                break;

            case ECellState.Selected:
                Background.gameObject.SetActive(true);
                BackgroundSelected.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Disables the click.
    /// </summary>
    public void DisableClick() {
        // Removing the button component stops clicks for good; setting the state back to Normal
        // does not restore it.
        Destroy(GetComponent<MyUGUIButton>());
    }

    /// <summary>
    /// Updates the state.
    /// </summary>
    public void UpdateState() {
        DateTime date = new DateTime(Year, Month, Day);
        float time = DataManager.GetDateTimeTime(date);
        // rate is always zero here, so the special crown branch never runs from this method and
        // UpdateProgress always decides the look.
        int rate = 0;
        // Index 1 puts the selection overlay above the background; the solved branches move it to
        // index 0 so the crown hides it.
        BackgroundSelected.transform.SetSiblingIndex(1);
        // A stored time above zero counts as solved; zero or a negative value means the day was
        // not finished.
        IsSolved = time > 0;
        if (rate > 0) {
            BackgroundSelected.transform.SetSiblingIndex(0);
            Background.sprite = MyResourceManager.LoadSprite("UI/DailyChallenge/crown_special");
            Background.color = Color.white;
            TxtNumber.gameObject.SetActive(false);
        } else {
            UpdateProgress();
        }
    }


    public void UpdateProgress() {
        if (IsSolved) {
            BackgroundSelected.transform.SetSiblingIndex(0);
            Background.sprite = MyResourceManager.LoadSprite("UI/DailyChallenge/crown");
            Background.color = Color.white;
            TxtNumber.gameObject.SetActive(false);
        } else if (Background.sprite != null) {
            Background.sprite = MyResourceManager.LoadSprite("UI/DailyChallenge/day_not_choose");
            Background.color = Color.white;
            TxtNumber.gameObject.SetActive(true);
        }
    }

    public void SetSpecialCrown() {
        BackgroundSelected.transform.SetSiblingIndex(0);
        Background.sprite = MyResourceManager.LoadSprite("UI/DailyChallenge/crown_special");
        Background.color = Color.white;
        TxtNumber.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ons the clicked.
    /// </summary>
    public void OnClicked() {
        // A disabled day shows a notice and does not change the selection or notify the delegate.
        if (_cellState == DayCell.ECellState.Disable) {
            MyUGUIManager.Instance.ShowPopup(EPopupID.PopupNotification);
            return;
        }

        // The previous cell is reset before this one is marked, so selecting the same cell twice
        // still leaves it Selected.
        if (SelectedCell != null)
            SelectedCell.CellState = ECellState.Normal;

        SelectedCell = this;
        CellState = ECellState.Selected;
        if (_clickDelegate != null)
            _clickDelegate(this);
    }
}
