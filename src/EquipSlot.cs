/*
 * Wraps one equipment slot: its lock state toggles the slot object, and its Spine skeleton graphic
 * shows a chosen skin. The SkeletonGraphic is found once by a fixed child path and cached.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;
using Spine;
using Spine.Unity;

namespace IdleDefense
{
	public class EquipSlot:MonoBehaviour
	{
		public Transform slot;
		public Transform characterRoot;
		public Transform hoverRoot;
		private SkeletonGraphic mAnimation;

		public EquipSlot setLock(bool pLock){
			UIHelper.setVisible (slot, !pLock);
			return this;
		}

		public void setSkin(string pSkinName){
			if (mAnimation == null) {
				// The path child 1, then child 0, then child 0 must lead to the SkeletonGraphic.
				mAnimation = transform.GetChild (1).GetChild (0).GetChild (0).GetComponent<SkeletonGraphic> ();
			}
			if (mAnimation.Skeleton == null) {
				mAnimation.Initialize (true);
			}

			// A skin already set is skipped, and a name the skeleton lacks is ignored; a new skin
			// re-initialises the skeleton so it starts from that skin.
			if (mAnimation.initialSkinName == pSkinName) {
				return;
			}
			if (mAnimation.Skeleton.ContainSkin(pSkinName)) {
				mAnimation.initialSkinName = pSkinName;
				mAnimation.Initialize (true);
				mAnimation.Skeleton.SetSkin (pSkinName);
			}
		}

	}
}
