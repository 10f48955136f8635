// Stand-in for Unity's UI Button: a click runs onClick when the button is interactable, active and enabled.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        [SerializeField]
        private bool m_Interactable = true;

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The pointer data is ignored, while Unity's Button reacts only to the left button.
            if (!m_Interactable || !isActiveAndEnabled) return;
            m_OnClick.Invoke();
        }
    }
}
