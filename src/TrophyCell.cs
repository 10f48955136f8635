/*
 * Shows one month's trophy tile. Setting TrophyStatus picks the sprite and which labels are
 * visible, SetMonth writes the month label, and a click is handed to the delegate the owner
 * assigned.
 */
using UnityEngine;
using MyClasses;
using UnityEngine.UI;
using System.Globalization;

public class TrophyCell : MonoBehaviour {
    public enum ETrophyStatus {
        Empty,
        Done,
        Inprogress
    }

    public delegate void OnClickedDelegate(TrophyCell cell);

    [SerializeField]
    Image _imgContent;

    [SerializeField]
    Text _txtMonth;

    [SerializeField]
    Text _txtInProgress;

    ETrophyStatus _trophyStatus;
    OnClickedDelegate _onClickedDelegate;
    int _month;
    int _year;

    public ETrophyStatus TrophyStatus {
        set {
            _trophyStatus = value;
            OnStatusChanged();
        }

        get {
            return _trophyStatus;
        }
    }

    /// <summary>
    /// Write-only; while it is null, OnClicked does nothing.
    /// </summary>
    public OnClickedDelegate ClickedDelegate {
        set {
            _onClickedDelegate = value;
        }
    }

    /// <summary>
    /// Stores the month only; the label text changes only through SetMonth.
    /// </summary>
    public int Month {
        set {
            _month = value;
        }

        get {
            return _month;
        }
    }

    public int Year {
        set {
            _year = value;
        }

        get {
            return _year;
        }
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    void OnStatusChanged() {
        // Both labels are hidden first so each case turns on just the ones it needs: Empty shows
        // neither, Done shows the month, and Inprogress shows both.
        _txtInProgress.gameObject.SetActive(false);
        _txtMonth.gameObject.SetActive(false);
        switch (_trophyStatus) {
            case ETrophyStatus.Done:
                _txtMonth.gameObject.SetActive(true);
                _imgContent.sprite = MyResourceManager.LoadSprite("UI/DailyChallenge/TrophyRoom/trophy_yellow");
                break;

            case ETrophyStatus.Empty:
                _imgContent.sprite = MyResourceManager.LoadSprite("UI/DailyChallenge/TrophyRoom/trophy_cell");
                break;

            case ETrophyStatus.Inprogress:
                _imgContent.sprite = MyResourceManager.LoadSprite("UI/DailyChallenge/TrophyRoom/trophy_gray");
                _txtMonth.gameObject.SetActive(true);
                _txtInProgress.gameObject.SetActive(true);
                break;
        }
    }

    public void OnClicked() {
        if (_onClickedDelegate != null)
            _onClickedDelegate(this);
    }

    public void SetMonth(int month) {
        _month = month;
        // Uses the current culture's abbreviated month names, so month 3 reads "Mar" under
        // English; a month outside 1 to 13 makes this call throw ArgumentOutOfRangeException.
        _txtMonth.text = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(month);
    }
}
