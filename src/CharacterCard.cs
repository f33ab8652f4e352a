/*
 * Shows one character on a draggable card and keeps it in step with that character's data. setData
 * binds the card to a CharacterData, subscribes to its change events and calls updateInfoCard,
 * which fills every label, icon, skill viewer and item slot from the data. Later skin, info and
 * equip events from the data redraw parts of the card. The rank-up badge is lit during a redraw
 * and cleared when the card is disabled, clicked or cloned; the has... queries give the same badge
 * conditions to callers.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Utilities.Common;


namespace IdleDefense
{
	public class CharacterCard : DragableItem
	{
		public Image 		characterAvatar;
		public CardInfoView	cardInfoView;
		public Button 	button;
		public Transform equippedFlag;
		public Transform levelHub;
		public Text rarityText;

		[Header("BaseInfo")]
		public Text 		nameText;
		public Text 		levelText;
		public Text 		typeText;
		public Text 		dmgText;
		public Text 		hpText;
		public Text 		speedText;

		public SkillIconViewer activeSkillIcon;
		public SkillIconViewer firstPassiveSkillIcon;
		public SkillIconViewer secondPassiveSkillIcon;

		public ItemSlot weaponSlot;
		public ItemSlot armorSlot;
		public ItemSlot accessorySlot;

		public bool isNew;
		[Header("Notification")]
		public Transform notification;

		private EquipCharacterView  	mCharacterView;
		private CharacterData 	mCharacterData;

		private bool mInitialized 	= false;

		private bool mHideEquipFlag = false;
		private bool mHideInfoIfLocked = false;

		/// <summary>
		/// Clears the badge and the rank-up mark when the card is hidden, so a rank-up is signalled
		/// only until the card has been seen once.
		/// </summary>
		void OnDisable()
		{
			notification.SetActive(false);

			if (mCharacterData != null)
			{
				mCharacterData.justRankedUp = false;
			}
		}

		void OnDestroy()
		{
			if (mCharacterData != null)
			{
				mCharacterData.onInfoChanged -= onInfoChanged;
				mCharacterData.onEquipped -= onEquipped;
			}
		}

		/// <summary>
		/// Unhooks the skin handler from the previous data before hooking the new one, so refresh,
		/// which passes the same data, never stacks a second subscription. The info and equip
		/// handlers are hooked only on the first call, guarded by mInitialized.
		/// </summary>
		public CharacterCard setData(CharacterData pData, EquipCharacterView pCharacterView)
		{
			if (mCharacterData != null)
			{
				mCharacterData.onSkinChanged -= onSkinChanged;
			}

			mCharacterView = pCharacterView;
			mCharacterData = pData;

			mCharacterData.onSkinChanged += onSkinChanged;

			updateInfoCard();
			name = "Card_" + pData.getName();

			if (!mInitialized)
			{
				mInitialized = true;

				if (mCharacterData != null)
				{
					mCharacterData.onInfoChanged += onInfoChanged;
					mCharacterData.onEquipped += onEquipped;
				}
			}

			if (mCharacterData != null)
			{
				checkEquipped();
			}

			return this;
		}

		/// <summary>
		/// Only the sprite and material are redrawn here. Unlocked clears the material,
		/// collectable-but-locked greys the avatar, and any other state leaves the current material
		/// in place.
		/// </summary>
		void onSkinChanged()
		{
			if (characterAvatar != null)
			{
				characterAvatar.sprite = mCharacterData.getIcon();

				if (mCharacterData.isUnlocked())
				{
					characterAvatar.material = null;
				}
				else if (mCharacterData.isCollectable())
				{
					characterAvatar.material = AssetsCollection.instance.greyCoatMat;
				}
			}
		}

		public override void setEquipped(bool pEquipped)
		{
			base.setEquipped(pEquipped);

			// The flag shows only when equipped and not hidden by setHideEquipFlagAsDefault; the
			// state is also written back to the character data.
			equippedFlag.SetActive(pEquipped && !mHideEquipFlag);

			if (mCharacterData != null)
			{
				mCharacterData.setEquipped(pEquipped);
			}
		}

		public CharacterData getData()
		{
			return mCharacterData;
		}

		public CharacterCard setCardInfoVisible(bool pVisible)
		{
			if (cardInfoView != null)
				cardInfoView.setVisible(pVisible);

			return this;
		}

		public void setShowInfoOnclick(System.Action<CharacterData> pClickAtion)
		{
			// Listeners are cleared first, so calling this again replaces the click action instead
			// of adding another one.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(delegate() {	
				pClickAtion(getData()); 

				notification.SetActive(false);
				mCharacterData.justRankedUp = false;

				SoundManager.PlayUISFX(SoundsCollection.KEY.button_click);
				
			});
		}

		public CharacterCard setHideEquipFlagAsDefault(bool pHide)
		{
			mHideEquipFlag = pHide;
			return this;
		}

		public void refresh()
		{
			setData(mCharacterData, mCharacterView);
		}

		/// <summary>
		/// A cloned card starts without the badge and also clears the rank-up mark on the shared
		/// data.
		/// </summary>
		public override void onCloned()
		{
			notification.SetActive(false);
			mCharacterData.justRankedUp = false;
		}

		public void	 	setHideInfoIfLocked(bool pHide)
		{
			mHideInfoIfLocked = pHide;
		}

		private void updateInfoCard()
		{
			bool hasData = mCharacterData != null;
			levelHub.SetActive(hasData);
			characterAvatar.SetActive(hasData);

			if (hasData)
			{
				// Collectable characters count as revealed here, so they show real stats even
				// while locked. Otherwise the name reads "Hidden Hero" and the other labels get
				// the empty string l.
				bool unlocked = mCharacterData.isUnlocked() || mCharacterData.isCollectable();
				string l = "";

				ralderix.UIHelper.setText(  nameText, unlocked? mCharacterData.getName() : "Hidden Hero");
				ralderix.UIHelper.setText(  levelText, unlocked? string.Format("{0}", mCharacterData.getLevel()) : l);
				ralderix.UIHelper.setText(  typeText, unlocked? (mCharacterData.hasRangeAttack()? "RANGE" : "MELEE") : l);
				AttackData bAtk = mCharacterData.getBiggestAttackData();
				ralderix.UIHelper.setText(  speedText, unlocked? bAtk.getAttackSpeedDescription() : l);
				// Damage and HP are shown as the current value followed by the level-one value in
				// brackets, e.g. "1.2K (300)".
				ralderix.UIHelper.setText(  dmgText, unlocked? string.Format("{0} ({1})", bAtk.getDamage(false).GetKKKString(), bAtk.getDmgLevelOne().GetKKKString()) : l);
				ralderix.UIHelper.setText(  hpText, unlocked? string.Format("{0} ({1})",mCharacterData.getHp().GetKKKString(), mCharacterData.getHpLevelOne().GetKKKString()) : l);
				ralderix.UIHelper.setText(	rarityText, unlocked? LogicGeneral.getRarityName(mCharacterData.getRarity()) : l);

				if (rarityText)
				{
					// Hidden characters use rarity 0 for the text and outline colours, so they
					// don't reveal their rarity.
					int rarity = mCharacterData.isUnlocked() || mCharacterData.isCollectable()? mCharacterData.getRarity() : 0;
					rarityText.color = LogicGeneral.getRarityColor(rarity);
					var shadow = rarityText.GetComponent<Outline>();
					if (shadow)
					{
						shadow.effectColor = LogicGeneral.getRarityColorOutline(rarity);
					}
				}

				if (cardInfoView != null)
				{
					cardInfoView.setData(mCharacterData);
				}

				if (characterAvatar != null)
				{
					characterAvatar.sprite = mCharacterData.getIcon();

					if (mCharacterData.isUnlocked())
					{
						characterAvatar.material = null;
					}
					else if (mCharacterData.isCollectable())
					{
						characterAvatar.material = AssetsCollection.instance.greyCoatMat;
					}
				}
					

				setEquipped(mCharacterData.isEquipped());

				// Skill viewers are filled only when an active skill exists. Index 0 is the active
				// skill and 1 and 2 are the passives; unrevealed cards pass null.
				SkillData aSkillData = mCharacterData.getSkillData().getActiveSkill();
				if (aSkillData != null)
				{
					HeroSkill d = mCharacterData.getSkillData();

					if (activeSkillIcon)
					{
						activeSkillIcon.setData(unlocked? d.getSkillByIndex(0) : null, 0);
					}

					if (firstPassiveSkillIcon)
					{
						firstPassiveSkillIcon.setData(unlocked? d.getSkillByIndex(1) : null, 1);
					}

					if (secondPassiveSkillIcon)
					{
						secondPassiveSkillIcon.setData(unlocked? d.getSkillByIndex(2) : null, 2);
					}
				}

				// The badge is only switched on here, never off; OnDisable, the click handler and
				// onCloned turn it off.
				if (hasNewItem() ||
					mCharacterData.justRankedUp ||
					hasItemCanRankUp())
				{
					notification.SetActive(true);
				}
					

				updateSlotInfo(weaponSlot, (int) ItemSlot.TYPE.weapon);
				updateSlotInfo(armorSlot, (int) ItemSlot.TYPE.armor);
				updateSlotInfo(accessorySlot, (int) ItemSlot.TYPE.accessory);

				// With this option a collectable but locked character keeps its name, while the
				// level hub and progress frame are hidden.
				if (mHideInfoIfLocked)
				{
					levelHub.setVisible(mCharacterData.isUnlocked());
					if (cardInfoView)
					{
						cardInfoView.cardProgressFrame.setVisible(mCharacterData.isUnlocked());
					}
				}


				// Cards without a button get a "Lv. " prefix, overwriting the plain level written
				// earlier.
				if (button == null)
				{
					ralderix.UIHelper.setText(  levelText, unlocked? string.Format("Lv. {0}", mCharacterData.getLevel()) : l);
				}
			}
		}

		void updateSlotInfo(ItemSlot slot, int itemType)
		{
			if (slot == null)
				return;

			// create runs before setData on each slot; null slots are skipped.
			slot.create();
			slot.setData(mCharacterData, itemType);
		}

		bool isOnSlotsSurface()
		{
			return transform.parent.GetComponent<CharacterCardSlot>() != null;
		}

		void checkEquipped()
		{
		}

		void onInfoChanged()
		{
			// Unity's overloaded equality makes this true once the card is destroyed, so a late
			// event from the data does nothing.
			if (this == null) return;

			if (gameObject.activeSelf)
			{
				updateInfoCard();
			}

			// Dragging is turned off after every info change, even when the card is inactive and
			// was not redrawn.
			setDragEnabled(false);
		}

		void onEquipped()
		{
			checkEquipped();
		}

		/// <summary>
		/// Scans the game-play group's equipped ally ids and returns true on the first id equal to
		/// this character's id.
		/// </summary>
		public bool isEquiped()
		{
			var gameGroup = GameData.getInstance().getGamePlayGroup();
			var ids = gameGroup.getEquippedAllies();
			for (int j = 0; j < ids.getTotalValues(); j++)
			{
				if (ids.getValueAt(j) == getData().getId())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Locked characters never report new items, rank-ups or level-ups, so they never light the
		/// badge.
		/// </summary>
		public bool hasNewItem()
		{
			if(!getData().isUnlocked())
			{
				return false;
			}
			if(getData().slotsHasNewItem.Count > 0)
			{
				return true;
			}

			return false;
		}

		public bool hasItemCanRankUp()
		{
			if(!getData().isUnlocked())
			{
				return false;
			}
			var itemIds = getData().checkItemsCanRankUp();
			if(itemIds.Count > 0)
			{
				return true;
			}

			return false;
		}

		public bool hasItemCanLevelUp()
		{
			if(!getData().isUnlocked())
			{
				return false;
			}

			var itemIds = getData().checkItemsCanLevelUp();
			if(itemIds.Count > 0)
			{
				return true;
			}

			return false;
		}
	}
}
