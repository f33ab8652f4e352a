/*
 * Draws a skill's effect area. A rect width of 1000 or more switches to a full-screen strip
 * centred on the main camera's x at y -0.5; otherwise a marker is placed at the rect's x and y and
 * sized from the rect.
 */
using UnityEngine;
using ralderix;
namespace IdleDefense {
	public class SkillRangeViewer : MonoBehaviour {
		public Transform normalRangeView;

		public Transform fullRangeView;

		public void showRange(SkillBehavior pSkillBehavior) {
			if(pSkillBehavior != null) {
				Rect rect = pSkillBehavior.getEffectRange();
				bool isFullRange = rect.width >= 1000;
				UIHelper.setVisible(normalRangeView, !isFullRange);
				UIHelper.setVisible(fullRangeView, isFullRange);
				if(isFullRange) {
					Camera camera = CameraRenderer.instance.getMainCamera();
					fullRangeView.transform.position = new Vector3(camera.transform.position.x, -0.5f, 0);

					fullRangeView.transform.localScale = new Vector3(UIHelper.getCameraSize(camera).x/2.56f, 1.92f);

				} else {
					normalRangeView.transform.position = new Vector3(rect.x, rect.y);

					// Scale is twice each size divided by 2.56; for example, a 2.56 by 1.28 rect
					// gives a scale of (2, 1).
					normalRangeView.transform.localScale = new Vector3((rect.width * 2)/2.56f, (rect.height * 2)/2.56f);
				}

			}
		}

		public void hideRange() {
			UIHelper.setVisible(normalRangeView,  false);
			UIHelper.setVisible(fullRangeView,  false);
		}
	}
}
