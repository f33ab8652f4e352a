using System;
using UnityEngine;
using UnityEngine.UI;

namespace ralderix
{
    /// <summary>
    /// On/off switch: each click flips the value, updates the view and reports the new value.
    /// </summary>
    public class ToggleButton : MonoBehaviour
    {
        [SerializeField]
        private Button mButton;
        [SerializeField]
        private ToggleTransform mView;

        private bool mValue;

        public Action<bool> onValueChanged;

        private void Awake()
        {
            mButton.onClick.AddListener(onClicked);
        }

        /// <summary>
        /// Sets the shown value without reporting it.
        /// </summary>
        public void setUp(bool pValue)
        {
            mValue = pValue;
            mView.onValueChanged(pValue);
        }

        private void onClicked()
        {
            setUp(!mValue);
            if (onValueChanged != null)
            {
                onValueChanged(mValue);
            }
        }
    }
}
