/*
 * Shows a power-up icon and the remaining time of its timer, refreshed every 0.75 s by a coroutine
 * started on enable. Until setup supplies a timer the loop just waits. Once the timer stops
 * running the object deactivates itself, which ends the coroutine until the next enable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class PowerUpCoutdownShow : MonoBehaviour {

	[SerializeField]
	private Image mImgPowerupIcon;

	[SerializeField]
	private Text mTxtCoutdown;

	private ralderix.TimerTask mTimerTask;
	/// <summary>
	/// One cached WaitForSeconds is reused by every loop step.
	/// </summary>
	private WaitForSeconds mCoutdownDelay = new WaitForSeconds(0.75f);
	
	internal void setup(ralderix.TimerTask pTimerTask, Sprite pIcon) {
		mTimerTask = pTimerTask;
		mImgPowerupIcon.sprite = pIcon;
	}

	void OnEnable() {
		mTxtCoutdown.text = string.Empty;
		StartCoroutine(iEUpdate());
	}

	IEnumerator iEUpdate() {
		while(true) {
			if(mTimerTask != null) {
				if(mTimerTask.isRunning()){
					long secondsRemains = mTimerTask.getRemainSeconds();
					mTxtCoutdown.text = ralderix.Utils.FormatTimeHHMMss(secondsRemains, true);
				} else {
					gameObject.SetActive(false);
				}
			} else {
				yield return mCoutdownDelay;
				continue;
			}
			yield return mCoutdownDelay;
		}
	}
}
