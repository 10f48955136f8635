using UnityEngine;

namespace MyClasses.UI
{
    /// <summary>
    /// A popup over the current scene: its view (instantiated by MyUGUIManager) and its lifecycle.
    /// The instance is reused each time the popup is shown.
    /// </summary>
    public class MyUGUIPopup
    {
        public EPopupID ID { get; private set; }
        public string PrefabName { get; private set; }
        public GameObject GameObject { get; internal set; }
        public EBaseState State { get; internal set; }

        /// <summary>
        /// The float and repeat options are taken for the subclasses' signatures and not used.
        /// </summary>
        public MyUGUIPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false)
        {
            ID = id;
            PrefabName = prefabName;
        }

        public virtual void OnUGUIInit()
        {
        }

        public virtual void OnUGUIEnter()
        {
        }

        public virtual bool OnUGUIVisible()
        {
            return true;
        }

        public virtual void OnUGUIUpdate(float deltaTime)
        {
        }

        public virtual void OnUGUIExit()
        {
        }

        public virtual bool OnUGUIInvisible()
        {
            return true;
        }

        public virtual void OnUGUIBackKey()
        {
        }

        /// <summary>
        /// Exits, hides the view and leaves the manager's popup stack.
        /// </summary>
        public void Hide()
        {
            State = EBaseState.Exit;
            OnUGUIExit();
            GameObject.SetActive(false);
            State = EBaseState.Idle;
            MyUGUIManager.Instance.RemovePopup(this);
        }
    }
}
