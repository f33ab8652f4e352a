/*
 * Tracks whether the pointer is over this board; the flag is set on pointer enter and cleared by
 * LateUpdate whenever the left mouse button is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ralderix;

namespace IdleDefense
{
	public class BigEquippBoard: MonoBehaviour,IPointerEnterHandler
	{
		public bool isEntered;

		public void OnPointerEnter(PointerEventData eventData)
		{
			isEntered = true;
		}

		void LateUpdate(){
			if (Input.GetMouseButtonUp (0)) {
				OnPointerExit (null);
			}
		}

		public void OnPointerExit (PointerEventData eventData){
			isEntered = false;
		}
	}
}
