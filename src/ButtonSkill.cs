/*
 * Runs a standalone skill button for one ally. setUp wires the click to a manual cast, equipSkill
 * binds the character and its skill progress callback, and onManagedUpdate shows the respawn
 * cooldown on the same overlay. The overlay turns black while filled, and turns white with a
 * 0.5-second LeanTween alpha fade when the fill reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense {
    public class ButtonSkill : MonoBehaviour {

        private const byte BLACK_OPACITY = 150;
        private const byte WHITE_OPACITY = 200;

        public Button buttonSkill;
        public Image skillProgress;
        public RectTransform progressTransform;
        public Image skillImage;
        public Image overImage;

        private GameManager mGameManager;
        private GameCharacterController mCharacter;
        private float mLastFillPercentage;
        private AlliesEquipSlot mAlliesSlot;
        private bool mUpdateSpawnCoolDown;
    
        public void setButtonEnabled(bool pEnabled) {
            this.buttonSkill.enabled = pEnabled;
        }

        public void setUp(GameManager pGameManager) {           
            this.mGameManager = pGameManager;
            // Clearing listeners first keeps repeated setUp calls from stacking several casts per
            // click.
            buttonSkill.onClick.RemoveAllListeners();
            buttonSkill.onClick.AddListener(doSkill);          
        }

        public void equipSkill(AlliesEquipSlot pAlliesSlot, GameCharacterController pCharacter) {
            mAlliesSlot = pAlliesSlot;
            bool pEmptySlot = pCharacter != null;
            UIHelper.setVisible(this, pEmptySlot);
            UIHelper.setVisible<Image>(overImage, false);
            if (pEmptySlot) {
                // The slot is shown only when a character is supplied, and the skill icon is
                // reloaded only when that character's data differs from the previous one.
                bool pSame = mCharacter != null &&  mCharacter.getData() == pCharacter.getData();
                this.mCharacter = pCharacter;
                if (!pSame) {
                    Sprite pSkillIcon = Utils.getSkillIcon(mCharacter.getData());
                    UIHelper.setSprite(skillImage, pSkillIcon);
                    UIHelper.setVisible<Image>(skillImage, pSkillIcon != null);
                }

                SkillController pController = mCharacter.getSkillController();
                if (pController != null) {
                    pController.setSkillProgressUpdate(updateSkillProgress);
                }
                updateSkillProgress(1.0f);
            } else {
                mCharacter = null;
            }
        }    

        void doSkill() {
            if (mCharacter != null) {
                mCharacter.doSkillManual();
            }
        }

        void resetUI(){
            this.skillProgress.fillAmount = 0.0f;
            this.skillImage.gameObject.SetActive(false);
        }

        void updateSkillProgress(float pFillPercentage) {
            if (mLastFillPercentage != pFillPercentage) {
                mLastFillPercentage = pFillPercentage;
                skillProgress.fillAmount = mLastFillPercentage;
                bool pHasPercentage = mLastFillPercentage > 0.0f;

                // A fill above zero gives black at alpha 150. Zero gives white at alpha 200,
                // refills the overlay and fades progressTransform to transparent, cancelling any
                // running tween first.
                byte pAlpha = pHasPercentage ? BLACK_OPACITY : WHITE_OPACITY;
                if (skillProgress.color.a != pAlpha) {
                    byte pValue = (byte) (pHasPercentage ? 0 : 255);
                    skillProgress.color = new Color32(pValue, pValue, pValue, pAlpha);
                    if (!pHasPercentage) {
                        skillProgress.fillAmount = 1.0f;
                        LeanTween.cancel(progressTransform);
                        LeanTween.alpha(progressTransform, 0.0f, 0.50f);
                    }
                }
            }
        }

        public void onManagedUpdate(float pSecondsElapsed) {
            // During respawn the over image appears and the overlay shows the remaining cooldown;
            // the over image stays shown until the next equipSkill. The flag restores a full
            // overlay once when respawn ends.
            if (mAlliesSlot != null && mAlliesSlot.needSpawn()) {
                UIHelper.setVisible<Image>(overImage, true);
                updateSkillProgress(1.0f - mAlliesSlot.getCooldownProgress());
                mUpdateSpawnCoolDown = true;
            } else if (mUpdateSpawnCoolDown) {
                mUpdateSpawnCoolDown = false;
                updateSkillProgress(1.0f);
            }
        }

    }
}
