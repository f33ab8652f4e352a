/*
 * A popup whose single button opens an external page, records that like was pressed, plays an
 * effect at the icon, collects a reward and then hides; hiding clears any effect still running.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	public class LikeRequestPopup : BasePanel
	{
		const string FB_URL = "https://www.facebook.com/ExampleGamePage/";

		[SerializeField]
		Transform mIcon;
		[SerializeField]
		Button mBtnConfirm;

		ralderix.CustomFX mCustomFX;

		void Start()
		{
			// The listener is added once in Start, so it is not repeated across showings.
			mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);
		}

		void btnConfirm_Pressed()
		{
			Application.OpenURL(FB_URL);
			GameData.getInstance().playTrackingGroup.pressedLike = true;
			mCustomFX = CanvasFX.playGemFX(mIcon.transform.position, "100");
			LogicGeneral.collectRewards(1, 100f, -1, true);
			hidePanel();
		}
		protected override void onDidHide()
		{
			base.onDidHide();
			if (mCustomFX != null)
			{
				mCustomFX.clear();
				mCustomFX.enabled = false;
				mCustomFX = null;
			}
		}
	}
}
