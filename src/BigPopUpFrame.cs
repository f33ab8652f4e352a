/*
 * References a popup frame's header area, content area and close button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense {
    public class BigPopUpFrame : MonoBehaviour {
        public Transform headerHub;
        public Transform contentHub;
        public Button btnCloseFrame;
    }
}
