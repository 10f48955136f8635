/*
 * Winning result popup: Init finds the time label, the three best-time rows with their marks, and
 * the two buttons; Enter subscribes to the buttons and Exit unsubscribes. setData fills the texts,
 * stores the callbacks and shows only the mark of the given rank. Each button runs its callback
 * and then Hide, and the back key does nothing.
 */
using System;
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Result popup for a winning deal: this game's time, the three best times with this game's rank
/// marked, and replay and home buttons.
/// </summary>
public class WinningPopup : MyUGUIPopup
{
    private Text _txtTime;
    private Text _txtTopFast;
    private Text _txtTopMedium;
    private Text _txtTopSlow;
    private GameObject[] _goMarks;
    private MyUGUIButton _btnReplay;
    private MyUGUIButton _btnHome;

    private Action _onClickReplay;
    private Action _onClickHome;

    public WinningPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id,
        prefabName, isFloat, isRepeatable)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        _txtTime = MyUtilities.FindObject(GameObject, "Time").GetComponent<Text>();
        _txtTopFast = MyUtilities.FindObject(GameObject, "Top1").GetComponent<Text>();
        _txtTopMedium = MyUtilities.FindObject(GameObject, "Top2").GetComponent<Text>();
        _txtTopSlow = MyUtilities.FindObject(GameObject, "Top3").GetComponent<Text>();
        // The marks are kept as GameObjects straight from FindObject, so a missing Mark child
        // leaves null here, and setData then throws on it.
        _goMarks = new GameObject[]
        {
            MyUtilities.FindObject(GameObject, "Top1/Mark"),
            MyUtilities.FindObject(GameObject, "Top2/Mark"),
            MyUtilities.FindObject(GameObject, "Top3/Mark")
        };
        _btnReplay = MyUtilities.FindObject(GameObject, "Replay").GetComponent<MyUGUIButton>();
        _btnHome = MyUtilities.FindObject(GameObject, "Home").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        _btnReplay.OnEventPointerClick.AddListener(_OnClickReplay);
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

        _btnReplay.OnEventPointerClick.RemoveAllListeners();
        _btnHome.OnEventPointerClick.RemoveAllListeners();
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
        }

        // The callback runs before Hide, so anything it opens appears while this popup is still on
        // the manager's popup stack.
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
    /// Call after OnUGUIInit. The row of rank type (1 to 3) is marked; -1 marks none.
    /// </summary>
    public void setData(int type, string time, string topFast, string topMedium, string topSlow, Action callbackReplay,
        Action callbackHome)
    {
        // Nothing clears these on Enter, so a showing without a new setData keeps the previous
        // deal's callbacks and texts.
        _onClickReplay = callbackReplay;
        _onClickHome = callbackHome;

        _txtTime.text = time;
        _txtTopFast.text = topFast;
        _txtTopMedium.text = topMedium;
        _txtTopSlow.text = topSlow;

        for (int i = 0; i < _goMarks.Length; i++)
        {
            // Row i is marked when i equals type - 1: type 2 shows only Top2/Mark, while -1, 0 or
            // any value above 3 shows none.
            _goMarks[i].SetActive(i == type - 1);
        }
    }
}
