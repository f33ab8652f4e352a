/*
 * Sets up and coordinates the battle screen. Start builds an upgrade HUD of five ally slots that
 * share one skill range viewer and wires the toggle between upgrade and skill views. It then
 * subscribes to offline gold collection and initializes the tutorial, game UI, menu and game
 * manager in that order before checking objectives and milestones. refresh reruns the same systems
 * in the same order. Public methods such as onAlliesEquipped, onAlliesSpawn, updateInput and
 * refreshCharacterInfo route work either to the slot at a given index or to every active slot.
 * OnDestroy removes the event listener added in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
    public class GameScene : MonoBehaviour
    {
        public GameUI gameUI;
        public GameManager gameManager;

        public WaveStateProgress waveStateProgess;

        public Transform battleView;
        public TutorialUI tutorialScene;

        public Image bigBossTimeProgress;
        public Transform alliesTowerHpHub;
        public Transform enemiesTowerHpHub;
        public BigBossHp bigBossHpHub;
        public Transform clockWaiting;



        [HeaderAttribute("* Upgrade HUD")]
        public Toggle buttonToggleSpellAllies;

        public Transform upgradeButtonHub;
        public Transform upgradeButtonHubEffect;

        public List<AlliesSlot> mUpgradeAlliesButtons;

        [HeaderAttribute("* Prefabs")]
        public ButtonSkill skillButtonPrefab;
        public AlliesSlot alliesSlotPrefab;
        public SkillRangeViewer skillRangeView;

        private GameData mGameData {
            get {return GameData.getInstance ();}
        }
        private MenuUI mMenuScene {
            get {return MenuUI.instance; }
        }
        public AlliesSlot getNearestHeroCanUpgrade()
        {
            // Returns the first active slot in list order that can upgrade, or null when none can.
            foreach (AlliesSlot hud in mUpgradeAlliesButtons)
            {
                if (hud.gameObject.activeSelf && hud.isCanUpgrade())
                    return hud;
            }

            return null;
        }

        // Use this for initialization
        void Start()
        {
            // Replaces the prefab reference with the instance created under battleView, so later
            // uses refer to the live viewer.
            skillRangeView = UIHelper.instantiate(skillRangeView, battleView);
            skillRangeView.hideRange();

            // Five slots are created, each with the same gameManager and range viewer.
            for (int i = 0; i < 5; i++)
            {
                AlliesSlot upgradeUI = mUpgradeAlliesButtons.Obtain(alliesSlotPrefab.gameObject, upgradeButtonHub);
                upgradeUI.SetActive(true);
                upgradeUI.setUp(gameManager);
                upgradeUI.setSkillRangeView(skillRangeView);

            }


            // The listener is attached before isOn is set, so the change to true reaches
            // toggleSpellAlliesView. Unity's Toggle fires onValueChanged only when the value
            // changes, so a toggle already on in the scene gets no call.
            createButtonsListener();

            RGame.addListener<CollectOfflineGoldEvent>(onCollectOfflineGold);


            // The tutorial is set up before the game UI, menu and game manager; gameManager.init
            // receives this scene.
            tutorialScene.init(this);

            gameUI.initialize();
            mMenuScene.initialize();

            gameManager.init(this);

            // Objective and milestone checks run last, after every system above is initialized.
            mGameData.objectiveGroup.checkClaimableObjective();
            mGameData.objectiveGroup.checkClaimableMilestones();
            mGameData.objectiveGroup.postAllAchievements();
        }

        /// <summary>
        /// Refreshes the same systems in the order Start initializes them, then rechecks
        /// objectives.
        /// </summary>
        public void refresh(){
            tutorialScene.refresh ();
            gameUI.refresh ();
            mMenuScene.refresh ();
            gameManager.refresh ();

            mGameData.objectiveGroup.checkClaimableObjective();
            mGameData.objectiveGroup.checkClaimableMilestones();
            mGameData.objectiveGroup.postAllAchievements();
        }

        public void stopToRollback(){
            mMenuScene.hideAllPanels ();
            tutorialScene.stopTutorial ();
        }

        private void OnDestroy()
        {
            // Removes the handler added in Start so later events no longer reach this destroyed
            // object.
            RGame.removeListener<CollectOfflineGoldEvent>(onCollectOfflineGold);
            GamePayment.onDestroy();
        }

        private void createButtonsListener()
        {
            buttonToggleSpellAllies.onValueChanged.AddListener((bool pOn) =>
            {
                toggleSpellAlliesView(pOn);
            });

            buttonToggleSpellAllies.isOn = true;
        }

        /// <summary>
        /// Inactive slots are skipped. true puts each slot in upgrade state and false in skill
        /// state.
        /// </summary>
        private void toggleSpellAlliesView(bool pShowUpgrade)
        {
            foreach (AlliesSlot ui in mUpgradeAlliesButtons)
            {
                if (!ui.gameObject.activeSelf)
                    continue;

                if (pShowUpgrade)
                {
                    ui.switchToUpgradeState();
                }
                else
                {
                    ui.switchToSkillState();
                }
            }
        }

        public void onAlliesEquipped(int pSlotIndex, CharacterData pData)
        {
            // pSlotIndex indexes mUpgradeAlliesButtons directly and must be below its count, which
            // is five after Start.
            mUpgradeAlliesButtons[pSlotIndex].equipData(pData);
            // Setting the sibling index to the slot index keeps on-screen order matching slot
            // numbers; a null pData then hides the slot.
            mUpgradeAlliesButtons[pSlotIndex].transform.SetSiblingIndex(pSlotIndex);
            UIHelper.setVisible(mUpgradeAlliesButtons[pSlotIndex], pData != null);
        }

        public void updateCurrentWaveWave(int pCurrentStage, float pWaveProgress)
        {
            waveStateProgess.onWaveChange(pCurrentStage, pWaveProgress);
        }

        public void onAlliesSpawn(AlliesEquipSlot pSlot, GameCharacterController pAllies)
        {
            // The slot comes from pSlot's own index, so a spawn lands on the slot with that index,
            // as onAlliesEquipped does.
            mUpgradeAlliesButtons[pSlot.getSlotIndex()].equipSkill(pSlot, pAllies);
        }

        public void updateInput(float pSecondsElapsed)
        {
           
            // Passes the elapsed seconds to each active slot; inactive slots get no update.
            for (int i = 0; i < mUpgradeAlliesButtons.Count; i++)
            {
                if (!mUpgradeAlliesButtons[i].gameObject.activeSelf)
                    continue;

                mUpgradeAlliesButtons[i].onManagedUpdate(pSecondsElapsed);
            }
        }

        public void refreshCharacterInfo(CharacterData pData)
        {
            // Updates only the first active slot whose data equals pData, then stops searching.
            foreach (AlliesSlot ui in mUpgradeAlliesButtons)
            {
                if (!ui.gameObject.activeSelf) continue;

                if (ui.getCharacterData() == pData)
                {
                    ui.updateInfo();
                    return;
                }
            }
        }

        private void onCollectOfflineGold(CollectOfflineGoldEvent e)
        {
            // Gold is always gifted, carrying the event's ad bonus flag. Gems are gifted only when
            // e.gem is above zero, so a value of 0 skips that gift. The two flags below then
            // record extra state.
            GiftsManager.instance.giftGold(e.offlineGold, null, e.bonusWithAds);

            if (e.gem > 0)
            {
                GiftsManager.instance.giftGem(new BigNumberAlpha(e.gem), null, false);
            }

            if (e.afterSleep)
            {
                mGameData.getGamePlayGroup().onGoldReceivedInBattle();
            }

            if (e.isSiloBonus)
            {
                mGameData.playTrackingGroup.gotBonusGemFromSilo = true;
            }
        }

    }

}
