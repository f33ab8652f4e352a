/*
 * Countdown for an active power-up, drawn with a world-space sprite and text mesh and kept over a
 * UI object by converting that object's position every frame. setup must run first, since both the
 * update coroutine and Update wait for it. Once a second the text is refreshed; it is hidden while
 * any menu panel is open and enters warning state below ten seconds. When the timer stops, both
 * the related UI object and this object are deactivated, ending the coroutine until the next
 * enable.
 */
using UnityEngine;
using System.Collections;
using Utilities.Common;

namespace IdleDefense {
	public class PowerUpCoutdownShowV2 : MonoBehaviour {
		public Transform iconCenter;
		[SerializeField]
		AnimationCurve mAnimationCurve;

		[SerializeField]
		private SpriteRenderer mImgPowerupIcon;

		[SerializeField]
		private TextMesh mTxtCoutdown;

		Transform mRelatedUIObj;

		private ralderix.TimerTask mTimerTask;
		bool mWarning;
		int mTweenId;

		bool isBlockedUIView {
			get {
				return MenuUI.instance.isThereAnyPanelActive();
			}
		}
		Coroutine mWarningCoroutine;
		void Start() {
			mTxtCoutdown.text = string.Empty;
			// The text renders one sorting order above the icon, on the same layer, so the digits
			// draw on top.
			mTxtCoutdown.GetComponent<MeshRenderer>().enabled = true;
			mTxtCoutdown.GetComponent<MeshRenderer>().sortingLayerName = mImgPowerupIcon.sortingLayerName;
			mTxtCoutdown.GetComponent<MeshRenderer>().sortingOrder = mImgPowerupIcon.sortingOrder + 1;
			// Captured here so that leaving warning state can restore the text's scale.
			mDefaultTextScale = mTxtCoutdown.transform.localScale;
		}

		void OnEnable() {
			StartCoroutine(iEUpdate());

			ScaleFX();
		}

		/// <summary>
		/// Warning state is reset on each enable, because deactivation ends the previous loop.
		/// </summary>
		IEnumerator iEUpdate() {

			WaitForSeconds updateDelay = new WaitForSeconds(1f);
			mWarning = false;
			while(!mInitialized) {
				yield return null;
			}
			while(true) {
				
				if(mTimerTask != null) {
					if(!isBlockedUIView) {
						mTxtCoutdown.gameObject.SetActive(true);
						if(mTimerTask.isRunning()){
							long secondsRemains = mTimerTask.getRemainSeconds();
							mTxtCoutdown.text = ralderix.Utils.FormatTimeHHMMss(secondsRemains);
							if(secondsRemains < 10) {
								setWaring(true);
							} else {
								setWaring(false);
							}
						} else {
							mRelatedUIObj.SetActive(false);
							gameObject.SetActive(false);
						}
					} else {
						mTxtCoutdown.gameObject.SetActive(false);
					}
				} else {
					yield return updateDelay;
					continue;
				}
				yield return updateDelay;
			}
		}

		bool mInitialized;
		public void setup(ralderix.TimerTask pTimerTask, Sprite pIcon, Transform pRelatedUIObj) {
			mTimerTask = pTimerTask;
			mImgPowerupIcon.sprite = pIcon;
			mRelatedUIObj = pRelatedUIObj;
			mInitialized = true;
		}

		void Update() {
			if(!mInitialized) return;
			transform.position = CameraRenderer.instance.GetCorrespondedPositionInNonUICamera(mRelatedUIObj);
		}

		int mPowerUpType; 

		Vector3 mDefaultTextScale;
		/// <summary>
		/// Acts only on a change of state. Either way any running scale tween and warning coroutine
		/// are stopped, and leaving warning also restores the text scale.
		/// </summary>
		private void setWaring(bool value) {
			if(mWarning != value) {
				mWarning = value;
				if(value) {
					LeanTween.cancel(mTweenId);
					if(mWarningCoroutine != null) {
						StopCoroutine(mWarningCoroutine);
					}
				} else {
					LeanTween.cancel(mTweenId);
					if(mWarningCoroutine != null) {
						StopCoroutine(mWarningCoroutine);
					}
					
					mTxtCoutdown.transform.localScale = mDefaultTextScale;
				}
			}
		}

		void OnDisable() {
			setWaring(false);
			// Cancels every tween on this object, including the pop-in scale started by ScaleFX.
			LeanTween.cancel(gameObject);
			
		}

		internal int GetPowerUpType() {
			return mPowerUpType;
		}

		/// <summary>
		/// Pop-in effect: over 0.6 s the Y scale follows the curve sampled from 0 to 1, and is then
		/// set to exactly 1.
		/// </summary>
		void ScaleFX() {
			LeanTween.value(0f, 1f, 0.6f).setOnUpdate((float lerp)=>{
				float y = mAnimationCurve.Evaluate(lerp);
				transform.SetScaleY(y);
			}).setOnComplete(()=>{
				transform.SetScaleY(1f);
			});
		}
	}
}
