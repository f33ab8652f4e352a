/*
 * Spins the object about its local z axis by mRotationSpeed degrees per second of frame time.
 */
using UnityEngine;

namespace IdleDefense
{
	public class AutoRotation: MonoBehaviour 
	{
        [SerializeField]
        private float mRotationSpeed;

        public AutoRotation()
        {
        }

        void Update(){
			transform.Rotate (new Vector3 (0, 0, mRotationSpeed) * Time.deltaTime);
		}
	}
}
