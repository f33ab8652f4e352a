using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Two-state view: shows onState and hides offState for true, the reverse for false.
    /// </summary>
    public class ToggleTransform : MonoBehaviour
    {
        public Transform onState;
        public Transform offState;

        public void onValueChanged(bool pValue)
        {
            onState.gameObject.SetActive(pValue);
            offState.gameObject.SetActive(!pValue);
        }
    }
}
