/*
 * Board describing the skill of a clicked slot, with a cursor moved under that card. Clicking the
 * same slot again hides the board. hideBoard resets the remembered slot to -1, so the next click
 * on any slot opens it.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
namespace IdleDefense {
	public class SkillInfoBoard : MonoBehaviour {
		public Text header1, header2;

		public Text description;

		public RectTransform currsorTransform;

		int mCurrentSlot = -1;


		public void showInfo(SkillIconViewer pCard, int pCurrentSlot) {
			if(mCurrentSlot == pCurrentSlot) {
				hideBoard();
				return;
			} 
			mCurrentSlot = pCurrentSlot;

			SkillData data = pCard.getData();
			if(data != null) {
				UIHelper.setVisible(this, true);
				// Only the cursor's x follows the card's local x; its y stays where it was.
				currsorTransform.anchoredPosition = new Vector2(pCard.transform.localPosition.x, currsorTransform.anchoredPosition.y);
				showSkillInfo(data);
			}  else {
				hideBoard();
			}
		}



		public void updateInfo(SkillData pData) {
			// Does nothing while the board is hidden.
			if(!gameObject.activeSelf) return;
			showSkillInfo(pData);
		}

		private void showSkillInfo(SkillData pData) {
			// Name, type and description show only when the skill's character is collectable;
			// otherwise header2 shows localized string 228 formatted with the unlock rank.
			bool isUnlocked = pData.getCharacter().isCollectable();
			UIHelper.setVisible(header1, isUnlocked);
			UIHelper.setVisible(description, isUnlocked);
			if(isUnlocked) {
				UIHelper.setText(header1, pData.getName());
				UIHelper.setText(header2, pData.isActiveType() ? "ACTIVE" : "PASSIVE");
				UIHelper.setText(description, pData.getDescription());
			} else {
				UIHelper.setText(header2, Utils.formatString(Lang.get(228), pData.getRankToUnlock()));
			}

		}

		public void hideBoard() {
			mCurrentSlot = -1;
			UIHelper.setVisible(this,  false);
		}
	}
}
