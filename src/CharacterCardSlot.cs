/*
 * Slot holding a CharacterCard that removes the hover preview and shows its own character again
 * when a dragged card leaves or is dropped. It also applies the card's current skin to its
 * EquipSlot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ralderix;
using Spine.Unity;

namespace IdleDefense
{
	public class CharacterCardSlot : Slot<CharacterCard> 
	{
		public EquipSlot mySlot;
		public EquipCharacterView equipCharacterView;

		public CharacterCardSlot ()
		{
		}

		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter (eventData);
		}

		public override void OnPointerExit(PointerEventData eventData)
		{
			base.OnPointerExit (eventData);

			hideHoverCharacter ();
		}

		public override void OnDrop ()
		{			
			hideHoverCharacter ();
			base.OnDrop();
		}

		/// <summary>
		/// Acts only during a drag: it re-shows characterRoot's first child if the slot holds a
		/// card, and passes each hoverRoot child to freeCharacterAnimation.
		/// </summary>
		private void hideHoverCharacter(){
			if (MyDragHandeler<CharacterCard>.itemBeingDragged != null) {
				if (getCurrentItem () != null) {
					UIHelper.setVisible (mySlot.characterRoot.GetChild (0), true);
				} 
				for (int i = 0; i < mySlot.hoverRoot.childCount; i++) {
					equipCharacterView.freeCharacterAnimation (mySlot.hoverRoot.GetChild(i));
				}
			}
		}

		public void refreshSkin(){
			// An empty slot or a card without data leaves the skin unchanged.
			if (getCurrentItem () == null) {
				return;
			}

			CharacterData data = getCurrentItem ().getData ();
			if (data != null) {
				mySlot.setSkin (data.getCurrentSkinName ());
			}
		}
	}
}
