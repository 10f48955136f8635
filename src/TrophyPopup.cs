/*
 * Trophy popup: Init finds the twelve month cells, the year label and the close button. Each Enter
 * takes the current year from the clock, writes it, and sets every cell's year, month and status;
 * Exit removes the close listener. The close button and the back key both just Hide.
 */
using System;
using MyClasses;
using MyClasses.UI;
using UnityEngine.UI;

/// <summary>
/// Trophy room: one cell per month of the current year, won (trophy), in progress (cups) or empty.
/// </summary>
public class TrophyPopup : MyUGUIPopup
{
    private TrophyCell[] _cells;
    private Text _txtYear;
    private MyUGUIButton _btnClose;

    public TrophyPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id,
        prefabName, isFloat, isRepeatable)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        // Cells are named Months/Month1 to Months/Month12.
        _cells = new TrophyCell[12];
        for (int i = 0; i < 12; i++)
        {
            _cells[i] = MyUtilities.FindObject(GameObject, "Months/Month" + (i + 1)).GetComponent<TrophyCell>();
        }
        _txtYear = MyUtilities.FindObject(GameObject, "TxtYear").GetComponent<Text>();
        _btnClose = MyUtilities.FindObject(GameObject, "BtnClose").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        // onClick is Button's own event, fired through base.OnPointerClick, so it stays silent
        // while the button is not interactable.
        _btnClose.onClick.AddListener(OnCloseClicked);

        int year = DateTime.Now.Year;
        _txtYear.text = year.ToString();
        for (int month = 1; month <= 12; month++)
        {
            TrophyCell cell = _cells[month - 1];
            cell.Year = year;
            cell.SetMonth(month);
            // The trophy check wins over cups: a month with a trophy shows Done even if it has
            // cups. For example, no trophy and 2 cups in that month gives Inprogress, and neither
            // gives Empty.
            if (DataManager.GetTrophy(month) != 0)
            {
                cell.TrophyStatus = TrophyCell.ETrophyStatus.Done;
            }
            else if (DataManager.GetCupInMonth(month, year) > 0)
            {
                cell.TrophyStatus = TrophyCell.ETrophyStatus.Inprogress;
            }
            else
            {
                cell.TrophyStatus = TrophyCell.ETrophyStatus.Empty;
            }
        }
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

        _btnClose.onClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
        Hide();
    }

    public void OnCloseClicked()
    {
        Hide();
    }
}
