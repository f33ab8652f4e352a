/*
 * Shows the previous and current wave numbers, and animates a progress bar over 0.3 s whenever
 * onWaveChange is called.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
namespace IdleDefense {
    public class WaveStateProgress : MonoBehaviour {
        public Text preStateText;

        public Text nextStateText;

        public RectTransform waveProgessFrame;

        public RectTransform waveProgess;

        public RectTransform waveProgessLineCaption;

		float mStartWidth;
		float mSecondsElapsed;

		float mDWidth = -1;


		

		void Update() {
			if(mSecondsElapsed > 0) {
				mSecondsElapsed = mSecondsElapsed - Time.deltaTime;
				// The growth is linear over 0.3 s. On the last frame the remaining time drops to
				// zero or below and lerp is clamped to 1, so the bar lands exactly on its target.
				float lerp = 1 - (mSecondsElapsed / 0.3f);
				if(lerp > 1) {
					lerp = 1;
				}
				Vector2 size = waveProgess.sizeDelta;
				waveProgess.sizeDelta = new Vector2(mStartWidth + lerp * mDWidth, size.y);
			}
		}

		public void onWaveChange(int pCurrentStage, float pWaveProgress) {
			// A stage of 1 or lower shows "GO" as the previous label.
			UIHelper.setText(preStateText, pCurrentStage <= 1 ? "GO" : (pCurrentStage - 1).ToString());
			UIHelper.setText(nextStateText, pCurrentStage.ToString());
			mStartWidth = waveProgess.sizeDelta.x;

			// The target width is progress times frame width minus caption width. For example,
			// frame 500, progress 0.5, caption 20 and current width 100 give a change of 130.
			mDWidth = pWaveProgress * waveProgessFrame.sizeDelta.x - waveProgessLineCaption.sizeDelta.x - mStartWidth;

			mSecondsElapsed = 0.3f;
		}
    }
}
