/*
 * Unity component that implements IHasChanged and keeps a serialized reference to a slots
 * transform.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ralderix;

namespace IdleDefense {
    public class Inventory : MonoBehaviour, IHasChanged {
        [SerializeField]
        private Transform slots;

        public void HasChanged() {
        }
    }

}
