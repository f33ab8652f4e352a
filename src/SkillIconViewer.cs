/*
 * Shows one skill slot icon and passes clicks to the shared SkillInfoBoard along with this slot's
 * index; an empty slot shows only the placeholder sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
namespace IdleDefense {
	public class SkillIconViewer : MonoBehaviour {
		public Image iconImg;

		public Transform lockView;

		public Text rankRequire;

		public SkillInfoBoard infoBoard;

		public Sprite nullSkillSprite;

		SkillData mData;

		int mSlot;

		public void setData(SkillData pData, int pSlot) {
			mData = pData;
			mSlot = pSlot;
			UIHelper.setVisible(iconImg, mData != null);
			UIHelper.setVisible(lockView, mData != null);
			UIHelper.setVisible(rankRequire, mData != null);
			if(mData != null) {
				// Locked skills use the icon name with "D" appended and show the lock overlay and
				// the "rank N" requirement; unlocked skills hide the overlay.
				UIHelper.setSprite(iconImg, pData.isUnlocked() ?  SpritesCollection.instance.GetSkillIcon(pData.getSkillIconName()) : SpritesCollection.instance.GetSkillIcon(pData.getSkillIconName() + "D"));
				UIHelper.setVisible(lockView, !pData.isUnlocked());
				UIHelper.setText(rankRequire, "rank " + pData.getRankToUnlock());
			} else {
				// Re-shows the icon hidden above so that the placeholder is visible.
				UIHelper.setVisible(iconImg, true);
				UIHelper.setSprite(iconImg, nullSkillSprite);
			}
		}

		public SkillData getData() {
			return mData;
		}



		public void toggleInfoBoardShow() {
			if(mData != null) {
				infoBoard.showInfo(this, mSlot);
			}
		}
	}
}
