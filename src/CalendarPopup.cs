using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MyClasses;

/// <summary>
/// The month calendar shown over the game after a daily win: the cup lands on the won day, the day
/// gets its crown, then the calendar hides and OnFinishProgress runs.
/// </summary>
public class CalendarPopup : MonoBehaviour {
    public Action OnFinishProgress;

    Text _txtMonth;
    GameObject _days;
    List<DayCell> _cells = new List<DayCell>();
    DateTime _date;

    void Awake() {
        _txtMonth = MyUtilities.FindObject(gameObject, "TxtMonth").GetComponent<Text>();
        _days = MyUtilities.FindObject(gameObject, "Days");
    }

    /// <summary>
    /// Lays out the month of date as the daily scene does; date's own crown waits for UpdateProgress.
    /// </summary>
    public void UpdateUI(DateTime date) {
        _date = date;
        _cells = DailyChallengeScene.FillMonth(_days, _txtMonth, date, _cells, null);
        DayCell cell = _cells[date.Day - 1];
        cell.IsSolved = false;
        cell.UpdateProgress();
    }

    public Vector3 GetDatePosition(DateTime date) {
        return _cells[date.Day - 1].transform.position;
    }

    public void UpdateProgress() {
        DayCell cell = _cells[_date.Day - 1];
        cell.UpdateState();
        if (DataManager.GetSpecialCrown(_date) != 0) {
            cell.SetSpecialCrown();
        }
        StartCoroutine(HideCoroutine());
    }

    IEnumerator HideCoroutine() {
        // Long enough to see the crown.
        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);
        if (OnFinishProgress != null)
            OnFinishProgress();
    }
}
