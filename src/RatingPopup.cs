/*
 * Asks the player to rate. Later and the back key just close it, while Rate closes it, opens
 * DataManager.RateURL and sets DataManager.IsRated.
 */
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class RatingPopup : MyUGUIPopup
{
    private MyUGUIButton _btnLater;
    private MyUGUIButton _btnRate;

    public RatingPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id,
        prefabName, isFloat, isRepeatable)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        _btnLater = MyUtilities.FindObject(GameObject, "BG/Later").GetComponent<MyUGUIButton>();
        _btnRate = MyUtilities.FindObject(GameObject, "BG/Rate").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        _btnLater.OnEventPointerClick.AddListener(_OnClickLater);
        _btnRate.OnEventPointerClick.AddListener(_OnClickRate);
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

        _btnLater.OnEventPointerClick.RemoveAllListeners();
        _btnRate.OnEventPointerClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
        // Only the back-key path plays the click sound here before hiding; the two button handlers
        // play no sound of their own.
        MySoundManager.Instance.PlaySFX("Sounds/sfx_click", 0f);
        Hide();
    }

    private void _OnClickLater(PointerEventData arg0)
    {
        Hide();
    }

    /// <summary>
    /// IsRated is set right after the link is opened, with no check on the outcome, so a single tap
    /// on Rate counts as rated.
    /// </summary>
    private void _OnClickRate(PointerEventData arg0)
    {
        Hide();
        Application.OpenURL(DataManager.RateURL);
        DataManager.IsRated = true;
    }
}
