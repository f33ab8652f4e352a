/*
 * A scene singleton that plays a hole transition. A hole object under mRootTransition, rendered by
 * mSubCamera, shrinks from scale 15.5 to 3.5 around a point or a moving target. Afterwards the
 * overlay is hidden and an optional callback runs. Both public methods start coroutines. The sub
 * camera and overlay follow the main camera's x while the tween runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Utilities.Common;
using ralderix;

namespace IdleDefense
{
	public class TransitionController : MonoBehaviour 
	{
		private static TransitionController mInstance;

        [SerializeField] private Camera mSubCamera;
		[SerializeField] private GameObject mRootTransition;
		[SerializeField] private GameObject mHole;
		private Camera uICamera;

        private readonly Vector2 FULL_SIZE_HOLE = new Vector2(15.5f, 15.5f);
        private readonly Vector2 TRANSITION_SIZE_HOLE = new Vector2(3.5f, 3.5f);

        private bool mWaitForTransition;
        private Transform mTarget;
		private Camera mMainCamera;

		public static TransitionController instance { get { return mInstance; } }

		/// <summary>
		/// The first instance becomes the static instance; any later one destroys its own game
		/// object.
		/// </summary>
		void Awake(){
			if (mInstance == null) {
				mInstance = this;
			}
			else if (mInstance != null)
			{
				Destroy(gameObject); 
			} 
		}

		void Start () 
		{
			mRootTransition.SetActive (false);
			mSubCamera.enabled = false;
			// Caches Camera.main, whose x both transitions read.
			if (mMainCamera == null) {
				mMainCamera = Camera.main;
			}

		}

		public void activeTranstion(Vector2 pPosition, float pDuration, float pStartDelay = 0, float pEndDelay = 0, UnityAction pOnFinished = null)
		{
			StartCoroutine(iEActiveTranstion(pPosition, pDuration, pStartDelay, pEndDelay, pOnFinished));
		}

		/// <summary>
		/// Also stores the target in mTarget. The hole tracks pTarget's position on every tween
		/// update, so the target must still exist until the tween completes.
		/// </summary>
		public void activeTranstion(Transform pTarget, float pDuration, float pDelay = 0, UnityAction pOnFinished = null)
		{
			mTarget = pTarget;
			StartCoroutine(iEActiveTranstion(pTarget, pDuration, pDelay, pOnFinished));
		}

		private IEnumerator iEActiveTranstion(Vector2 pPosition, float pDuration, float pStartDelay, float pEndDelay, UnityAction pOnFinished)
		{
            // The UI camera is switched off for the whole transition and back on just before
            // pOnFinished runs.
            CameraRenderer.instance.setActiveUICamera(false);
            mSubCamera.transform.SetX(mMainCamera.transform.position.x);
            mRootTransition.transform.SetX(mMainCamera.transform.position.x);
            mMainCamera.transform.SetX(mMainCamera.transform.position.x);


            mWaitForTransition = true;
			mRootTransition.SetActive(true);
			mSubCamera.enabled = true;

            mHole.transform.localScale = FULL_SIZE_HOLE;

            mHole.transform.SetX(pPosition.x);
            mHole.transform.SetY(pPosition.y);

            // WaitForSeconds uses scaled time, so the start delay does not elapse while
            // Time.timeScale is zero.
            yield return new WaitForSeconds (pStartDelay);
			
			bool process = true;

            LeanTween.scale(mHole, TRANSITION_SIZE_HOLE, pDuration).setOnUpdate((Vector2 val) => {
                mSubCamera.transform.SetX(mMainCamera.transform.position.x);
                mRootTransition.transform.SetX(mMainCamera.transform.position.x);
                mMainCamera.transform.SetX(mMainCamera.transform.position.x);
            }).setOnComplete(() =>
            {
                process = false;
            });
			// The coroutine resumes only after the tween's onComplete clears process.
			yield return new WaitUntil (() => !process);

			if(pEndDelay > 0) {
                yield return new WaitForSeconds(pEndDelay);
			}

			mWaitForTransition = false;
			mRootTransition.SetActive(false);
			mSubCamera.enabled = false;
			CameraRenderer.instance.setActiveUICamera(true);

			if(pOnFinished != null){
				pOnFinished();
			}
		}

		private IEnumerator iEActiveTranstion(Transform pTarget, float pDuration, float pDelay, UnityAction pOnFinished)
		{
            mSubCamera.transform.SetX(mMainCamera.transform.position.x);
            mRootTransition.transform.SetX(mMainCamera.transform.position.x);
            mMainCamera.transform.SetX(mMainCamera.transform.position.x);

            mWaitForTransition = true;
			mRootTransition.SetActive (true);
			mSubCamera.enabled = true;
			mHole.transform.localScale = FULL_SIZE_HOLE;
			yield return new WaitForSeconds (pDelay);
            // The hole moves to the target when the tween starts, after the delay, and then
            // follows it. Teardown and the callback happen in onComplete, and this path leaves the
            // UI camera as it was.
            LeanTween.scale(mHole, TRANSITION_SIZE_HOLE, pDuration).setOnStart(() =>
            {
                mHole.transform.SetX(pTarget.position.x);
                mHole.transform.SetY(pTarget.position.y);
            }).setOnUpdate((Vector2 val) => {
                mSubCamera.transform.SetX(mMainCamera.transform.position.x);
                mRootTransition.transform.SetX(mMainCamera.transform.position.x);
                mMainCamera.transform.SetX(mMainCamera.transform.position.x);
                mHole.transform.position = pTarget.position;
            }).setOnComplete(() =>
            {
                mWaitForTransition = false;
                mRootTransition.SetActive(false);
                mSubCamera.enabled = false;

				if(pOnFinished != null){
					pOnFinished();
				}
            });
		}
    }
}
