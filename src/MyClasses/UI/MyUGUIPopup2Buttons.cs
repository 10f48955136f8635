/*
 * Two-choice popup: OnUGUIInit finds the title, the two buttons and their labels in the view,
 * Enter subscribes to the buttons' click events, and Exit removes those listeners, so the reused
 * instance holds one listener per button on each showing. SetData fills the texts and stores the
 * callbacks. A click only forwards to the stored callback with a null argument and leaves the
 * popup shown.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MyClasses.UI
{
    /// <summary>
    /// A question with two buttons. The callbacks hide the popup themselves through Hide().
    /// </summary>
    public class MyUGUIPopup2Buttons : MyUGUIPopup
    {
        private Text _txtTitle;
        private Text _txtLeft;
        private Text _txtRight;
        private MyUGUIButton _btnLeft;
        private MyUGUIButton _btnRight;

        private Action<object> _onClickLeft;
        private Action<object> _onClickRight;

        public MyUGUIPopup2Buttons(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) :
            base(id, prefabName, isFloat, isRepeatable)
        {
        }

        public override void OnUGUIInit()
        {
            base.OnUGUIInit();

            // Each path must exist under the view: FindObject gives null for a missing one, and
            // the GetComponent call on that null then throws.
            _txtTitle = MyUtilities.FindObject(GameObject, "Title").GetComponent<Text>();
            _txtLeft = MyUtilities.FindObject(GameObject, "Left/Text").GetComponent<Text>();
            _txtRight = MyUtilities.FindObject(GameObject, "Right/Text").GetComponent<Text>();
            _btnLeft = MyUtilities.FindObject(GameObject, "Left").GetComponent<MyUGUIButton>();
            _btnRight = MyUtilities.FindObject(GameObject, "Right").GetComponent<MyUGUIButton>();
        }

        public override void OnUGUIEnter()
        {
            base.OnUGUIEnter();

            _btnLeft.OnEventPointerClick.AddListener(_OnClickLeft);
            _btnRight.OnEventPointerClick.AddListener(_OnClickRight);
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

            // Clearing here matters because Enter adds a listener on every showing; without it, a
            // second showing would run each callback twice.
            _btnLeft.OnEventPointerClick.RemoveAllListeners();
            _btnRight.OnEventPointerClick.RemoveAllListeners();
        }

        public override bool OnUGUIInvisible()
        {
            return base.OnUGUIInvisible();
        }

        /// <summary>
        /// The back key is ignored, so the player must answer with one of the buttons.
        /// </summary>
        public override void OnUGUIBackKey()
        {
        }

        private void _OnClickLeft(PointerEventData arg0)
        {
            if (_onClickLeft != null)
            {
                _onClickLeft(null);
            }
        }

        private void _OnClickRight(PointerEventData arg0)
        {
            if (_onClickRight != null)
            {
                _onClickRight(null);
            }
        }

        /// <summary>
        /// Call after OnUGUIInit. An empty button text keeps the view's label.
        /// </summary>
        public void SetData(string title, string leftText, Action<object> onLeft, string rightText,
            Action<object> onRight)
        {
            _txtTitle.text = title;
            // Because the instance is reused, an empty text keeps whatever label the previous
            // SetData wrote, which may not be the view's original one. The title, in contrast, is
            // always overwritten.
            if (!string.IsNullOrEmpty(leftText))
            {
                _txtLeft.text = leftText;
            }
            if (!string.IsNullOrEmpty(rightText))
            {
                _txtRight.text = rightText;
            }
            _onClickLeft = onLeft;
            _onClickRight = onRight;
        }
    }
}
