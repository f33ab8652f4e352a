/*
 * Shows one reward as an icon with an "x"-prefixed quantity, an optional star row and a skin mark,
 * and plays a short appear-then-idle animation. show fills the visuals and restarts the iEPlayFX
 * coroutine, which keeps mIsBussy true for its one-second appear phase so isAvailable can report
 * whether this display is free. playRankUpFx stores a particle and a LeanTween id that show and
 * stopAllFX later clear or cancel.
 */
namespace IdleDefense
{
    using System.Collections;
    using System.Collections.Generic;
    using Utilities.Common;
    using UnityEngine;
    using UnityEngine.UI;
    using ralderix;

    public class AnimatedRewardDisplay : MonoBehaviour
    {
        /// <summary>
        /// Values are cast to int and passed to mAnimatorController.play; Idle implicitly takes the
        /// value 2.
        /// </summary>
        public enum AnimationState
        {
            Appear=1,
            Idle,
        }

        [SerializeField]
        private Image               mImgRewardIcon      = null;
        [SerializeField]
        private Text                mTxtRewardQuantity  = null;
        [SerializeField]
        private CustomUAnimationFX  mAnimatorController = null;
        [SerializeField]
        private Image               mImgBloom           = null;
        [SerializeField]
        private Image               mImgSkinMark        = null;

        public StarViewer       starViewerPrefab;

        /// <summary>
        /// Tween id from playRankUpFx; show and stopAllFX cancel it only when a coroutine has been
        /// started.
        /// </summary>
        private int             mLeanId;
        private Coroutine       mCoroutine;
        private bool            mIsBussy;
        private StarViewer      mStarViewer;
        private CustomParticleFX    mRankUpParticle;
        private bool            mIsSkin;

        void Start(){
            mImgSkinMark.SetActive(mIsSkin);
        }

        /// <summary>
        /// For example pQuantity 5 shows "x5"; pStars 0 still goes through StarViewer.showStar,
        /// which with a prefab set creates the viewer on first use and hides all its stars.
        /// </summary>
        public void show(Sprite pIcon, int pQuantity, int pStars = 0, bool pIsSkin = false){
            StarViewer.showStar(ref mStarViewer, pStars, starViewerPrefab, transform, 1.0f);
            gameObject.SetActive(true);

            if(mRankUpParticle != null){
                mRankUpParticle.clear();
            }

            mImgRewardIcon.sprite = pIcon;

            mTxtRewardQuantity.text = "x"+pQuantity.ToString();
            // When restarting mid-animation, the pending tween is cancelled and the bloom tint
            // reset to white before the old coroutine stops, so no highlight carries over into the
            // new reward.
            if(mCoroutine != null){
                LeanTween.cancel(mLeanId);
                mImgBloom.color = Color.white;
                StopCoroutine(mCoroutine);
            }
            mIsSkin = pIsSkin;
            mImgSkinMark.SetActive(mIsSkin);
            mCoroutine = StartCoroutine(iEPlayFX());
        }

        /// <summary>
        /// Appear plays for one second before Idle; mIsBussy brackets exactly that window.
        /// </summary>
        IEnumerator iEPlayFX(){
            mIsBussy = true;
            mAnimatorController.play((int)AnimationState.Appear);
            yield return new WaitForSeconds(1.0f);
            mAnimatorController.play((int)AnimationState.Idle);
            mIsBussy = false;
        }

        public bool isAvailable(){
            return !mIsBussy;
        }

        public void stopAllFX(){
            if(mCoroutine != null){
                LeanTween.cancel(mLeanId);
                mImgBloom.color = Color.white;
                StopCoroutine(mCoroutine);
                mIsBussy = false;
            }
            if(mRankUpParticle != null){
                mRankUpParticle.clear();
            }
            mAnimatorController.play((int)AnimationState.Idle);
        }

        internal void playRankUpFx()
        {
            mRankUpParticle = CanvasFX.playStarFX(transform.position);
            mLeanId = FXController.SingleHightLight(mImgBloom, 0.25f);
        }
    }
}
