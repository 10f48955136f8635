/*
 * A dismiss-only popup: its one button at Container/ButtonRight and the back key both hide it.
 */
using MyClasses;
using MyClasses.UI;
using UnityEngine.UI;

public class PopupNotification : MyUGUIPopup
{
    private MyUGUIButton _btnClose;
    private Text _txtText;

    public PopupNotification(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(
        id, prefabName, isFloat, isRepeatable)
    {
    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        _btnClose = MyUtilities.FindObject(GameObject, "Container/ButtonRight").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        // This button is wired through onClick to the parameterless OnCloseClicked, not through
        // OnEventPointerClick as in the other popups. The removal in OnUGUIExit therefore has to
        // use onClick as well.
        _btnClose.onClick.AddListener(OnCloseClicked);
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
