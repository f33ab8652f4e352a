/*
 * Wraps an EquipCharacterView in a big pop-up scene. createContentView builds the view under the
 * pop-up's content hub; nearly every other method forwards to that view. Callers can use the
 * getters to find specific cards and item slots, and isReady becomes true after the first refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	public class EquipCharacterScene : BigPopUpScene
	{
		public Camera renderCamera;
		public EquipCharacterView equipCharacterView;

		private GameScene mGameScene;
		internal bool isReady;

		public void setGameManager(GameManager pGameManager)
		{
			equipCharacterView.setGameManager(pGameManager);
		}

		void Start()
		{
			mGameScene = FindObjectOfType<GameScene>();
		}

		protected override Transform createContentView(Transform pContentHub, PopUpHeader pPopUpHeader)
		{
			// The field is overwritten with the spawned instance, so every later forwarded call
			// goes to the live view rather than the assigned template.
			equipCharacterView = ralderix.UIHelper.instantiate<EquipCharacterView>(equipCharacterView, pContentHub);
			equipCharacterView.create(this, renderCamera);
			return equipCharacterView.transform;
		}

		public void refresh()
		{
			equipCharacterView.refresh();
			// Set only after the view has refreshed, so code that polls isReady sees a populated
			// view.
			isReady = true;
		}

		public CharacterCard getNewCharacterCard()
		{
			return equipCharacterView.getNewCharacterCard();
		}

		public CharacterCardSlot getEmpySlot()
		{
			return equipCharacterView.getEmptySlot();
		}

		public List<CharacterCardSlot> getEmpySlots()
		{
			return equipCharacterView.getEmptySlots();
		}

		internal CharacterCard getLastestEquippedCard()
		{
			return equipCharacterView.getLastestEquippedCard();
		}

		internal CharacterCard getCharacterRecievedNewItem()
		{
			return equipCharacterView.getCharacterRecievedNewItem();
		}

		internal CharacterCard getCharacterHasItemCanRankUp()
		{
			return equipCharacterView.GetCharacterHasItemCanRankUp();
		}

		internal CharacterCard getCharacterHasEnhanceableItem()
		{
			return equipCharacterView.getCharacterHasEnhanceableItem();
		}

		internal CharacterCard getCurrentCharacterView()
		{
			return equipCharacterView.getCurrentCharacterView();
		}

		internal ItemSlot getSlotHasItem()
		{
			return equipCharacterView.getSlotHasItem();
		}

		internal ItemSlot getSlotHasItemCanRankUp()
		{
			return equipCharacterView.getSlotHasItemCanRankUp();
		}

		internal ItemSlot getSlotHasItemCanLevelUp()
		{
			return equipCharacterView.getSlotHasItemCanLevelUp();
		}
	}
}
