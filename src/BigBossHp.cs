/*
 * Shows the boss bar during a boss fight. For a world boss it swaps the HP display for a running
 * damage counter. Otherwise it animates an HP bar, stage labels, a heart animation and a low-HP
 * blink. startGame must run first, since the other methods read the BossFightInfo it stores.
 * updateHp sets a new target ratio, and onManagedUpdate eases the displayed ratio toward it over
 * half a second; world bosses skip both and get text only through updateDmgReceived.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;
using Utilities.Common;

namespace IdleDefense
{
    public class BigBossHp : MonoBehaviour
    {
        [SerializeField] 
        private GameObject dmgShow;
        [SerializeField] 
        private GameObject hpShow;
        public Image bigBossHpProgress;
        public Image bigBossHpBloom;
        public Text bigBossStage;
        public Text bigBossHpStage;
        public Image bigBossHpBackground;
        public SkeletonGraphic bossHeartAnimation;
        public TextMeshProUGUI txtSessionDmgReceived;

        [Header("*hp frame setting*")]
        public Sprite[] hpFrames;

        /// <summary>
        /// mStartBossHpRatio and mTargetBossHpRatio bound the current half-second ease, and
        /// mCurrentBossHpRatio is the value drawn.
        /// </summary>
        private float mBossHpSecondsElapsed;
        private float mCurrentBossHpRatio;
        private float mTargetBossHpRatio;
        private float mStartBossHpRatio;
        private bool mHpBlink;
        private float mHpBlinkSecondsElapsed;
        private bool mHpVisible;

        public void onManagedUpdate(float pSecondsElapsed) {
            if (mBossInfo.getCharacterData().isWorldBoss())
                return;

            updateSoloBoss(pSecondsElapsed);
        }

        private void updateSoloBoss(float pSecondsElapsed)
        {
            if (mCurrentBossHpRatio != mTargetBossHpRatio)
            {
                mBossHpSecondsElapsed += pSecondsElapsed;
                // Linear ease from 0.8 toward 0.5: at 0.25 seconds the weight is 0.5 and the bar
                // shows 0.65. Past 0.5 seconds it snaps to the target, and the ease stops because
                // the two values match.
                var timeWeight = mBossHpSecondsElapsed / 0.5f;
                if (timeWeight > 1.0f)
                {
                    timeWeight = 1.0f;
                    mCurrentBossHpRatio = mTargetBossHpRatio;
                    // A refill to full resets the bloom: hidden, filled to match and made opaque
                    // white. Pending tweens are cancelled and its alpha is tweened to zero over
                    // 0.15 seconds after a 0.15-second delay. The background is also filled.
                    if (mTargetBossHpRatio >= 1.0f)
                    {
                        Image pBloomImage = bigBossHpBloom;
                        UIHelper.setVisible<Image>(pBloomImage, false);
                        pBloomImage.fillAmount = mCurrentBossHpRatio;
                        pBloomImage.color = new Color(1, 1, 1, 1f);
                        var pRectBloomImage = pBloomImage.GetComponent<RectTransform>();
                        LeanTween.cancel(pRectBloomImage);
                        LeanTween.delayedCall(0.15f, () => 
                        {
                            LeanTween.alpha(pRectBloomImage, 0f, 0.15f);
                        });
                        bigBossHpBackground.fillAmount = 1.0f;
                    }
                }
                else
                {
                    mCurrentBossHpRatio = mStartBossHpRatio + ((mTargetBossHpRatio - mStartBossHpRatio) * (timeWeight));
                }

                // While the bar is rising, the bloom and background fills follow the current
                // ratio.
                if (mTargetBossHpRatio > mCurrentBossHpRatio)
                {
                    UIHelper.setVisible<Image>(bigBossHpBloom, false);
                    bigBossHpBloom.color = Color.white;
                    bigBossHpBloom.fillAmount = mCurrentBossHpRatio;
                    bigBossHpBackground.fillAmount = mCurrentBossHpRatio;
                }
                else // Waiting for bloom timing
                    UIHelper.setVisible<Image>(bigBossHpBloom, false);

                updateHpBar(mCurrentBossHpRatio);
            }

            // At or below 20 percent the bar toggles visibility every 0.2 seconds; subtracting
            // keeps the rhythm steady across uneven frames.
            if (mHpBlink)
            {
                mHpBlinkSecondsElapsed += pSecondsElapsed;
                if (mHpBlinkSecondsElapsed >= 0.2f)
                {
                    mHpBlinkSecondsElapsed -= 0.2f;
                    mHpVisible = !mHpVisible;
                    UIHelper.setVisible<Image>(bigBossHpProgress, mHpVisible);
                }
            }
        }



        /// <summary>
        /// pNow jumps straight to the ratio instead of easing, and pHideBg empties the background
        /// layer. Stage texts and frame sprites are refreshed on every call.
        /// </summary>
        public void updateHp(float pRatio, bool pNow, bool pHideBg) {
            if (mBossInfo.getCharacterData().isWorldBoss())
                return;

            mStartBossHpRatio = mCurrentBossHpRatio;
            mTargetBossHpRatio = pRatio;
            mBossHpSecondsElapsed = 0.0f;
            if (pNow) {
                mCurrentBossHpRatio = mTargetBossHpRatio;
                mStartBossHpRatio = mCurrentBossHpRatio;
                updateHpBar(mCurrentBossHpRatio);
            }

            int pStage = mBossInfo.getRemainStageDisplay();
            UIHelper.setText(bigBossStage, Utils.formatString("{0}", pStage));
            UIHelper.setText(bigBossHpStage, mBossInfo.getCurrentStageInfo());
            mHpBlink = pRatio <= 0.2f;
            if (!mHpBlink) {
                mHpVisible = true;
                UIHelper.setVisible<Image>(bigBossHpProgress, true);
            }

            int pIndex = mBossInfo.getStageIndex();
            // Frames cycle by stage index, and the background shows the following frame. With
            // three frames, stage 4 uses frame 1 over frame 2, while stage 5 uses frame 2 and
            // hides the background because no frame follows.
            int pHpFrameStep = pIndex % hpFrames.Length;
            bigBossHpProgress.sprite = hpFrames[pHpFrameStep];
            if (pHpFrameStep + 1 < hpFrames.Length)
            {
                bigBossHpBackground.sprite = hpFrames[pHpFrameStep + 1];
                UIHelper.setVisible<Image>(bigBossHpBackground, true);
            }
            else
            {
                UIHelper.setVisible<Image>(bigBossHpBackground, false);
            }
            bigBossHpBackground.fillAmount = pHideBg ? 0 : 1;
        }

        /// <summary>
        /// Draws mCurrentBossHpRatio, so callers set that field before calling.
        /// </summary>
        private void updateHpBar(float pRatio) {
            if (bigBossHpProgress) {
                bigBossHpProgress.fillAmount = mCurrentBossHpRatio;
            }
        }

        private BossFightInfo mBossInfo;


        public void startGame(BossFightInfo pBossInfo) {
            mBossInfo = pBossInfo;
            if (mBossInfo.getCharacterData().isWorldBoss())
            {
                hpShow.SetActive(false);
                dmgShow.SetActive(true);
                txtSessionDmgReceived.SetActive(true);
                txtSessionDmgReceived.text = "DMG 0";
            }
            else
            {
                hpShow.SetActive(true);
                dmgShow.SetActive(false);
                var pBossHp = mBossInfo.getRemainBossHp();
                // The bar starts full when the remaining HP has no length; otherwise the
                // percentage is scaled, so 45 becomes 0.45.
                float pNewHpRatio = pBossHp.Length <= 0 ? 1.0f : mBossInfo.calcCurrentHpPercentage() / 100.0f;
                mHpBlink = false;
                updateHp(pNewHpRatio, true, false);
                mCurrentBossHpRatio = pNewHpRatio;
                updateHpBar(pNewHpRatio);
                UIHelper.setVisible<Image>(bigBossHpBloom, false);
                mHpVisible = true;
                UIHelper.setVisible<Image>(bigBossHpProgress, mHpVisible);

                UIHelper.setVisible<SkeletonGraphic>(bossHeartAnimation, true);
                if (bossHeartAnimation != null)
                {
                    // The skeleton is initialized on demand so AnimationState exists before
                    // queuing: an empty blend, then born once, then idle looping.
                    if (bossHeartAnimation.SkeletonData == null || bossHeartAnimation.AnimationState == null)
                    {
                        bossHeartAnimation.Initialize(true);
                    }

                    bossHeartAnimation.AnimationState.SetEmptyAnimation(0, 1f);
                    bossHeartAnimation.AnimationState.SetAnimation(0, "born", false);
                    bossHeartAnimation.AnimationState.AddAnimation(0, "idle", true, 0);
                }

                var pStage = mBossInfo.getRemainStageDisplay();
                UIHelper.setVisible<Text>(bigBossStage, true);
                // The label ends up visible only when stages remain; this call overrides the one
                // before it.
                UIHelper.setVisible<Text>(bigBossStage, pStage > 0);
                UIHelper.setVisible<Text>(bigBossHpStage, !mBossInfo.getCharacterData().isWorldBoss());
            }
        }
        
        public void updateDmgReceived(string pDmg)
        {
            txtSessionDmgReceived.text = $"DMG {pDmg}";
        }
    }
}
