/*
 * Wraps Unity's Button so that clicks and pointer-ups are also raised as UnityEvents carrying the
 * PointerEventData, and both are dropped while interactable is false. Graying and enabling are
 * separate calls that SetGrayMode can link: one flag makes SetEnable tint, the other makes SetGray
 * change interactable, and both flags start false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace MyClasses.UI
{
    /// <summary>
    /// A Button that also raises its click and pointer-up as events of PointerEventData, and can be
    /// grayed. While not interactable it ignores pointer events.
    /// </summary>
    public class MyUGUIButton : Button, IPointerUpHandler
    {
        public UnityEvent<PointerEventData> OnEventPointerClick = new UnityEvent<PointerEventData>();
        public UnityEvent<PointerEventData> OnEventPointerUp = new UnityEvent<PointerEventData>();

        private bool _isGrayWhenDisable;
        private bool _isDisableWhenGray;

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (!interactable)
            {
                return;
            }
            // base fires onClick only for the left button, but OnEventPointerClick below is
            // invoked for any pointer button that reaches this line.
            base.OnPointerClick(eventData);
            OnEventPointerClick.Invoke(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!interactable)
            {
                return;
            }
            OnEventPointerUp.Invoke(eventData);
        }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        public void SetEnable(bool isEnable)
        {
            interactable = isEnable;
            if (_isGrayWhenDisable)
            {
                _Tint(!isEnable);
            }
        }

        public void SetGray(bool isGray)
        {
            _Tint(isGray);
            if (_isDisableWhenGray)
            {
                interactable = !isGray;
            }
        }

        /// <summary>
        /// isGrayWhenDisable: SetEnable(false) also grays. isDisableWhenGray: SetGray(true) also disables.
        /// </summary>
        public void SetGrayMode(bool isGrayWhenDisable, bool isDisableWhenGray)
        {
            _isGrayWhenDisable = isGrayWhenDisable;
            _isDisableWhenGray = isDisableWhenGray;
        }

        private void _Tint(bool isGray)
        {
            // The tint goes to an Image on the button's own object; without one, only interactable
            // changes. Un-graying sets white, which replaces any other color given to that Image.
            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.color = isGray ? new Color(0.5f, 0.5f, 0.5f, 1f) : Color.white;
            }
        }
    }
}
