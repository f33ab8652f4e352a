/*
 * Runs the courier reward and the currency drops in the battle view. Sixty seconds after Start, a
 * courier walks a Bezier path back and forth across the camera view for up to six legs and then
 * flies off. Tapping it picks a random reward, which may be offered behind a video ad, and drops
 * an egg whose explosion pays the reward out. The gift and throw methods take DropoutItem objects
 * from a pooled list and launch them. Update collects them when tapped or when they flag
 * auto-collect, tweening gold and gems to their HUD icons. World change, reset, prestige and
 * restore events hide the courier, the egg and the items.
 */
using ralderix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Utilities.Common;

namespace IdleDefense
{
    public class GiftsManager : MonoBehaviour
    {
        #region some values
        private const bool OPTIMIZED = true;
        private const float MAX_FLYING_TIME = 2f;
        private const float MAX_WAIT_FOR_COLLECTING_TIME = 7f;
        #endregion
        #region singleton
        /// <summary>
        /// The first instance to wake keeps the slot, and later duplicates destroy their own
        /// GameObject in Awake.
        /// </summary>
        private static GiftsManager mInstance;
        public static GiftsManager instance
        {
            get
            {
                return mInstance;
            }
        }
        #endregion

        #region editor variables
        /// <summary>
        /// Starts as the serialized reference; iECourierMoves replaces it with an instantiated copy
        /// on the courier's first run.
        /// </summary>
        [SerializeField] private Courier mCourier;
        [SerializeField] private GameObject mCourierEggPrefab;
        [SerializeField] private LeanTweenPath mTweenPath;

        [SerializeField] private DropoutItem mDropoutPrefab;
        /// <summary>
        /// Pool of drop items, filled in Start through Prepare and handed out by Obtain; Update and
        /// the reset handlers walk the whole list.
        /// </summary>
        [SerializeField] private List<DropoutItem> mDropoutItems = new List<DropoutItem>();
        /// <summary>
        /// Parent of the courier, the egg and the drop items; Start detaches it so they stay put
        /// when iECourierMoves moves this object's transform.
        /// </summary>
        [SerializeField] private GameObject mTempPool;
        #endregion
        #region private variables
        private CourierEgg mCourierEgg;
        private bool mCreatedCourier = false;
        private LTBezierPath mTweenBezierPath;
        private bool mActiveCourier;
        /// <summary>
        /// Where the courier was hit; createEgg drops the egg from here, and after an ad only its x
        /// is moved to the camera centre.
        /// </summary>
        private Vector3 mLastCourierPos;
        /// <summary>
        /// 1 or -1, flipped together with the path on every leg; it picks which view border ends a
        /// leg and whether the path must be turned back before a new run.
        /// </summary>
        private int mDirection = 1;

        /// <summary>
        /// Set when an ad reward pays out; giftGold and giftGem add extra clone items while it is
        /// set and then clear it.
        /// </summary>
        private bool mJustWatchAds;
        /// <summary>
        /// While false, Ik_ActiveCourier only reschedules itself and no courier appears.
        /// </summary>
        private bool mActive = true;

        private Coroutine mCollectCoroutine;

        /// <summary>
        /// Handle of the running lerp, whether a walk leg or the fly-off. Once set it stays
        /// non-null, so the reset handlers call courierDisapears, which returns early when no
        /// courier is active.
        /// </summary>
        private Coroutine mCourierCoroutine;
        /// <summary>
        /// Grows by frame time and wraps to 0 at 10 seconds; tap clicks make a sound only while it
        /// is above 0.25.
        /// </summary>
        private float mDelaySound = 0;

        private CurrencyView mCurrencyView;
        private RewardWillShow mRewardInfo;

        private CameraFollower mCameraFollower
        {
            get
            {
                return GameManager.instance.cameraFollower;
            }
        }
        #endregion
        #region  unity lifecycles
        private void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
        }

        // Use this for initialization
        private void Start()
        {
            // The first courier always comes after calcCourierDelay(true), which is 60 seconds.
            Invoke("Ik_ActiveCourier", calcCourierDelay(true));
            //seft release
            mTempPool.transform.SetParent(null);
            RGame.addListener<WorldChangedEvent>(onWorldChanged);
            RGame.addListener<ResetToBeginEvent>(onResetToBegin);
            RGame.addListener<PrestigeEvent>(onPrestige);
            RGame.addListener<RestoreDataEvent>(onRestoreData);
            mDropoutItems.Prepare(mDropoutPrefab, mTempPool.transform, this, 10);
        }

        private void OnDestroy()
        {
            RGame.removeListener<WorldChangedEvent>(onWorldChanged);
            RGame.removeListener<ResetToBeginEvent>(onResetToBegin);
            RGame.removeListener<PrestigeEvent>(onPrestige);
            RGame.removeListener<RestoreDataEvent>(onRestoreData);
        }

        // Update is called once per frame
        private void Update()
        {
            // While any finger is down only tap collection runs, so auto-collect waits for a frame
            // with no touches.
            if (Input.touchCount > 0)
            {
                checkCollectDropoutItem(getTouchPosition());
            }
            else
            {
                for (int i = 0; i < mDropoutItems.Count; i++)
                {
                    var item = mDropoutItems[i];
                    if (item.isActiveAndEnabled && !item.collected)
                    {
                        if (item.autoCollectNow)
                        {
                            collect(item, false);
                        }
                    }
                }
            }

            mDelaySound += Time.deltaTime;
            if (mDelaySound >= 10)
            {
                mDelaySound = 0;
            }
        }
        #endregion
        #region courier
        private void Ik_ActiveCourier()
        {
            // Reschedules with the first-run delay rather than the regular one, so polling
            // continues every 60 seconds until active() is called.
            if (!mActive)
            {
                CancelInvoke("Ik_ActiveCourier");
                Invoke("Ik_ActiveCourier", calcCourierDelay(true));
                return;
            }

            mActiveCourier = true;
            mCourier.allowGetHit = true;
            RFirebaseManager.LogEvent("chicken_appear", false, true);
            StartCoroutine(iECourierMoves());
        }

        private IEnumerator iECourierMoves()
        {
            // A run that ended on a reversed leg leaves the path reversed, so it is turned back
            // here and every run starts in the same direction.
            if (mDirection == -1)
            {
                //just once
                mTweenPath.reverse();
                mDirection = 1;
            }

            if (!mCreatedCourier)
            {
                // Instantiated once, with the hit handler subscribed once; the copy is parked at
                // (100, 100) whenever it is hidden.
                mCourier = Instantiate(mCourier, mTempPool.transform);
                mCourier.transform.position = Vector2.one * 100;
                mCreatedCourier = true;
                mCourier.onHit += onHitCourier;
            }
            mCourier.gameObject.SetActive(true);

            Vector2 camSize = mCameraFollower.getSize();

            var moveOutScreen = false;
            var turn = false;

            //set pos for half screen view
            var leftBorderNodePos = (Vector2)mTweenPath.getLastNode().localPosition;
            // Anchors this object against the camera: for example, camera x 0, view width 20 and
            // last node local x -15 give x = 0 + (15 - 10) = 5.
            transform.SetX(mCameraFollower.viewCamera.transform.position.x + (Math.Abs(leftBorderNodePos.x) - camSize.x / 2f));
            transform.SetY(mCameraFollower.viewCamera.transform.position.y + 3.3f);

            // At most six legs per run; a hit ends the walk earlier through courierDisapears.
            for (int i = 0; i < 6; i++)
            {
                turn = false;

                // Each leg lerps 0 to 1 over 9 game-speed-scaled seconds, and onStart rebuilds the
                // Bezier from the path's current, possibly reversed, nodes.
                mCourierCoroutine = StartCoroutine(iELerpValue(9, () =>
                {
                     mTweenBezierPath = new LTBezierPath(mTweenPath.vec3);
                }, lerp =>
                {
                     //COURIRE, RUN !TO THE END OF THE WORLD
                     mCourier.transform.position = mTweenBezierPath.point(lerp);
                    mCourier.transform.rotation = Quaternion.identity;

                     //CHECK MOVE OUT OF SCREEN
                     Vector2 currentCamPos = mCameraFollower.viewCamera.transform.position;
                    Vector2 camSize2 = mCameraFollower.getSize();
                    // Margins of 1 unit on the left and 2 on the right, so the courier is fully
                    // off screen before the leg is cut short.
                    var leftBorder = currentCamPos.x - camSize2.x / 2f - 1;
                    var rightBorder = currentCamPos.x + camSize2.x / 2f + 2;
                    // With direction 1 the courier is leaving to the left, so only the left border
                    // can end the leg early.
                    if (mDirection == 1)
                    {
                        if (mCourier.transform.position.x < leftBorder)
                        {
                             //BOY YOU'RE OUT OF WORLD
                             StopCoroutine(mCourierCoroutine);

                            //MOVE MORE
                            moveOutScreen = true;
                            turn = true;
                        }
                    }

                    if (mDirection == -1)
                    {
                        if (mCourier.transform.position.x > rightBorder)
                        {
                            //BOY YOU'RE OUT OF WORLD
                            StopCoroutine(mCourierCoroutine);

                            //MOVE MORE
                            moveOutScreen = true;
                            turn = true;
                        }
                    }
                }, () => turn = true));

                // turn is set either by a border exit or by the leg's onFinished, whichever comes
                // first.
                yield return new WaitUntil(() => turn);

                // After an off-screen exit, this object is re-anchored to the camera's current
                // position, 1 unit further left than at the start.
                if (moveOutScreen)
                {
                    moveOutScreen = false;

                    //set pos for half screen view
                    leftBorderNodePos = (Vector2)mTweenPath.getLastNode().localPosition;
                    transform.SetX(mCameraFollower.viewCamera.transform.position.x + (Math.Abs(leftBorderNodePos.x) - camSize.x / 2f) - 1);
                    transform.SetY(mCameraFollower.viewCamera.transform.position.y + 3.3f);
                }

                mTweenPath.reverse();
                mDirection *= -1;
            }

            //BOY I GOT TO GO
            courierDisapears();
        }

        /// <summary>
        /// Advances value by game-scaled frame time over time, so onUpdate receives values from
        /// just above 0 up to about 1. The clamp runs after onUpdate, so the last call can pass
        /// slightly more than 1. onFinished fires on the frame the countdown reaches 0.
        /// </summary>
        private IEnumerator iELerpValue(float time, System.Action onStart, Action<float> onUpdate, Action onFinished, float delay = 0)
        {
            if (delay > 0)
            {
                // The delay is in game time; for example, 0.5 at game speed 2 waits 0.25 real
                // seconds.
                yield return new WaitForSeconds(delay / GameProperties.getInstance().getGameSpeed());
            }

            if (onStart != null)
            {
                onStart();
            }

            float value = 0;
            float coutdown = time;
            while (true)
            {
                var gameSpeed = GameProperties.getInstance().getGameSpeed();
                // For example, with time 9, speed 2 and a 0.1 s frame, the countdown drops by 0.2
                // and value rises by 0.2 / 9.
                coutdown -= Time.deltaTime * gameSpeed;
                value += (Time.deltaTime * gameSpeed) / time;

                if (onUpdate != null)
                {
                    onUpdate(value);
                }
                if (value > 1)
                {
                    value = 1;
                }
                if (coutdown <= 0)
                {
                    coutdown = 0;
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                    yield break;
                }
                yield return null;
            }
        }

        private void checkEgg()
        {
            var data = GameData.getInstance();
            var courier = data.courierRewardsGroup;
            var reward = courier.getRandomReward();

            // chicken_ads_load_fail
            if (reward.video && !AdManager.getInstance().isAdReady())
            {
                RFirebaseManager.LogEvent("chicken_ads_load_fail", false, true);
            }

            // Video rewards are rerolled until a non-video reward comes up or an ad is ready, so a
            // video reward is only offered when an ad can play.
            while (reward.video && !AdManager.getInstance().isAdReady())
            {
                reward = courier.getRandomReward();
            }

            // The returned description is kept in mRewardInfo for the popup and for the payout
            // once the egg explodes.
            mRewardInfo = LogicGeneral.collectRewards(reward.rewardType, reward.rewardAmount, reward.rewardId, false, null, false, true);

            if (reward.video && AdManager.getInstance().isAdReady() && RFirebaseManager.analytics != null)
            {
                RFirebaseManager.analytics.LogCourierRewardShow(reward.rewardType, reward.rewardId);
            }

            // Video rewards open a popup wired to the confirm, watch and ignore handlers, and
            // other rewards pay out at once through onConfirmedGift.
            if (reward.video)
            {
                MenuUI.instance.showCourierPopup(onConfirmedGift, onWatchingAdsGift, onIgnoreAdsGift, mRewardInfo, reward.video);
            }
            else
            {
                onConfirmedGift();
            }
        }

        private void onIgnoreAdsGift()
        {
            // Declining leaves no egg; the courier simply leaves after 0.3 seconds.
            this.Invoke("courierDisapears", 0.3f);
        }

        private void onWatchingAdsGift()
        {
            AdManager.getInstance().showVideoAd((x) => {
                // Once the ad finishes, the courier and the later egg are moved to the camera's
                // centre x, keeping the hit height.
                mLastCourierPos.x = mCameraFollower.viewCamera.transform.position.x;
                mCourier.transform.position = mLastCourierPos;
                courierDisapears();

                createEgg(() =>
                {
                    // Set before collectRewards so any giftGold or giftGem call reached from it
                    // adds the extra ad clones.
                    mJustWatchAds = true;
                    LogicGeneral.collectRewards(mRewardInfo, false, mCourierEgg.transform, false);

                    if (RFirebaseManager.analytics != null)
                    {
                        RFirebaseManager.analytics.LogCourierRewardGet(mRewardInfo.rewardType, mRewardInfo.rewardId);
                    }

                    // Reward types 1, 3 and 21 each make a save call with a different numeric
                    // argument; other types make none.
                    switch (mRewardInfo.rewardType)
                    {
                        case 1:
                            RFirebaseManager.instance.saveGameData(null, "Courier", 2 * 60, 0, 1, null);
                            break;
                        case 3:
                            RFirebaseManager.instance.saveGameData(null, "Courier", 30, 0, 1, null);
                            break;
                        case 21:
                            RFirebaseManager.instance.saveGameData(null, "Courier", 60, 0, 1, null);
                            break;
                    }
                });
            });
        }

        private void onConfirmedGift()
        {
            // The courier leaves after 0.3 seconds while the egg falls, and the reward is paid
            // only when the egg explodes.
            this.Invoke("courierDisapears", 0.3f);
            createEgg(() =>
            {
                LogicGeneral.collectRewards(mRewardInfo, false, mCourierEgg.transform, false);
            });
        }

        private void onHitCourier()
        {
            FXController.PlayFeatherFX(mCourier.transform);

            // Saved before checkEgg, because a non-video reward goes straight to createEgg, which
            // reads this position.
            mLastCourierPos = mCourier.transform.position;
            checkEgg();
            // Stops the walk leg where it is, so the courier stays put while the popup is open.
            StopCoroutine(mCourierCoroutine);

            GameData data = GameData.getInstance();
            var objGr = data.objectiveGroup;
            objGr.addAchievementCount(6, 1);
        }



        private void courierDisapears()
        {
            // Makes repeat calls harmless; hits, popups, resets and deactive all route here.
            if (!mActiveCourier)
                return;

            mActiveCourier = false;
            mCourier.allowGetHit = false;

            StopCoroutine(mCourierCoroutine);

            var stopPos = mCourier.transform.position;
            var lastPos = mCourier.transform.position;
            // After a 0.5 second delay the courier rises 5 units over 0.75 game seconds, then it
            // is hidden and parked.
            lastPos.y += 5f;
            mCourierCoroutine = StartCoroutine(iELerpValue(0.75f, null, lerp =>
            {
                mCourier.transform.position = Vector3.Lerp(stopPos, lastPos, lerp);
            }, () =>
            {
                mCourier.gameObject.SetActive(false);
                mCourier.transform.position = Vector2.one * 100;

                // Cancelling first keeps only one pending spawn, and this time
                // calcCourierDelay(false) gives the regular, artifact-adjusted delay.
                CancelInvoke("Ik_ActiveCourier");
                Invoke("Ik_ActiveCourier", calcCourierDelay(false));
            }, 0.5f));
        }

        //WHEN HAVING AN EGG
        private void createEgg(Action pOnExplostion)
        {
            // Only one egg is ever created; later rewards reuse it.
            if (mCourierEgg == null)
            {
                mCourierEgg = Instantiate(mCourierEggPrefab, mTempPool.transform).GetComponent<CourierEgg>();
            }

            mCourierEgg.SetActive(true);

            mCourierEgg.transform.position = mLastCourierPos;
            mCourierEgg.fall();

            // The callback is replaced on every call, so only the most recent reward is paid when
            // the egg explodes.
            mCourierEgg.onExplosion = () =>
            {
                if (pOnExplostion != null)
                {
                    pOnExplostion();
                }
            };
        }
        #endregion

        #region dropout items
        private void releaseItem(DropoutItem pItem, Transform pEgg)
        {
            if (pEgg == null)
            {
                // Without an egg, the item drops somewhere in the camera view with an integer
                // argument from 10 to 14, because int Random.Range excludes its upper bound.
                pItem.DropRandomlyInCamera(UnityEngine.Random.Range(10, 15));
            }
            else
            {
                int state = UnityEngine.Random.Range(0, 10);
                // An even state throws to positive x and an odd state to negative x, with a
                // sideways speed of 1 to 4 and an upward speed of 10 to 12.
                float x = UnityEngine.Random.Range(1f, 4f) * Mathf.Pow(-1, state);
                float y = UnityEngine.Random.Range(10f, 12f);
                pItem.thowItem(pEgg.position, new Vector2(x, y));
            }
        }

        /// <summary>
        /// The clones carry no amount, so they only add to the shower of coins that giftGold shows.
        /// </summary>
        private void makeCloneGolds(int count = 1, Transform pEgg = null)
        {
            for (int i = 0; i < count; i++)
            {
                var item = mDropoutItems.Obtain(mTempPool.transform);
                item.gameObject.SetActive(true);

                item.initialize(null, CurrencyGroup.GOLD);
                releaseItem(item, pEgg);
            }
        }

        private void makeCloneGems(int count = 1, Transform pEgg = null)
        {
            for (int i = 0; i < count; i++)
            {
                var item = mDropoutItems.Obtain(mTempPool.transform);
                item.gameObject.SetActive(true);

                item.initialize(null, CurrencyGroup.GEM);
                releaseItem(item, pEgg);
            }
        }
        #endregion

        private void moveCurrencyToIcon(DropoutItem pDropoutItem, bool pIsGold)
        {
            if (mCurrencyView == null)
            {
                mCurrencyView = FindObjectOfType<CurrencyView>();
            }

            Vector3 iconPos = mCurrencyView.getGoldIconPosition(false);
            if(!pIsGold)
            {
                iconPos = mCurrencyView.getGemIconPosition(false);
            }

            // The flight takes 0.025 s per unit of distance, capped at 2 and then divided by game
            // speed; for example, 40 units gives 1 s, or 0.5 s at speed 2.
            var duration = Vector2.Distance(pDropoutItem.transform.position, iconPos) * 0.025f;
            if(duration > 2)
            {
                duration = 2;
            }

            var firstPos = pDropoutItem.transform.position;
            // Physics is turned off so the tween alone drives the position.
            pDropoutItem.EnablePhysic(false);

            var gameSpeed = GameProperties.getInstance ().getGameSpeed ();
            duration = duration / gameSpeed;
            LeanTween.value(pDropoutItem.gameObject, 0, 1, duration).setOnStart(() =>
            {
                pDropoutItem.movingToIcon();
            }).setOnUpdate(lerp =>
            {
                try{
                if(pDropoutItem.isActiveAndEnabled)
                {
                Vector3 pos = Vector3.zero;
                if (pIsGold)
                {
                    // The icon position is read again on every update so the item follows the icon
                    // as the view moves.
                    pos = mCurrencyView.getGoldIconPosition(false);
                }
                else
                {
                    pos = mCurrencyView.getGemIconPosition(false);
                }

                pDropoutItem.transform.position = Vector3.Lerp(firstPos, pos, lerp);
            }
            }catch{}
            }).setOnComplete(() =>
            {
                // Items hidden during the flight, for example by a reset handler, skip
                // onCollected.
                if(pDropoutItem.isActiveAndEnabled)
                {
                pDropoutItem.onCollected();
                }
            });
        }

        //************ DROP OUT ITEM *************//
        private Vector2 getMousePosition()
        {
            Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
            return r.origin;
        }

        private Vector2 getTouchPosition()
        {
            // Only the first touch is used; the loop returns on its first pass.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                Ray ray = Camera.main.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, 0));
                return ray.origin;
            }

            return Vector2.zero;
        }

        private void checkCollectDropoutItem(Vector2 pPoint)
        {
            // Taps are ignored while the UI locks input, and auto-collect in Update does not pass
            // through this check.
            if (SuperUI.instance.isLockInput())
            {
                return;
            }

            for (int i = 0; i < mDropoutItems.Count; i++)
            {
                var item = mDropoutItems[i];
                if (item.isActiveAndEnabled && !item.collected)
                {
                    var pos = item.transform.position;

                    // The hit box is a square reaching 0.75 units from the item; for example, an
                    // item at (2, 3) and a tap at (2.5, 3.7) differ by 0.5 and 0.7, so the item is
                    // collected.
                    if (Mathf.Abs(pos.x - pPoint.x) < 0.75f && Mathf.Abs(pos.y - pPoint.y) < 0.75f)
                    {
                        if (mDelaySound > 0.25f)
                        {
                            // The click is skipped only while mDelaySound has just wrapped to 0;
                            // several items hit in one tap can each play a click.
                            SoundManager.PlayBattleSFX(SoundsCollection.KEY.button_click);
                        }
                        collect(item, true);
                    }
                }
            }
        }

        //*********** LISTENERS **************//
        private void onWorldChanged(WorldChangedEvent e)
        {
            if (mCourierCoroutine != null)
            {
                courierDisapears();
            }
        }

        private void onResetToBegin(ResetToBeginEvent e)
        {
            if (mCourierCoroutine != null)
            {
                courierDisapears();
            }

            if (mCourierEgg != null)
            {
                mCourierEgg.SetActive(false);
            }

            for (int i = 0; i < mDropoutItems.Count; i++)
            {
                mDropoutItems[i].SetActive(false);
            }
        }

        private void collect(DropoutItem pItem, bool pManually)
        {
            // manually records whether this was a tap or an auto-collect for the item to read.
            pItem.manually = pManually;

            // Types 0 fly to the gold icon, 1 and 4 to the gem icon, and 2 fades in place; any
            // other type is left untouched.
            switch (pItem.getItemType())
            {
                case 0:
                    moveCurrencyToIcon(pItem, true);
                    break;
                case 1:
                case 4:
                    moveCurrencyToIcon(pItem, false);
                    break;
                case 2:
                    pItem.fadeOut();
                    break;
            }
        }

        private void onPrestige(PrestigeEvent e)
        {
            //CONGRAT THE WORLD YOU'VE JUST NEW BORN
            if (mCourierCoroutine != null)
            {
                courierDisapears();
            }

            if (mCourierEgg != null)
            {
                mCourierEgg.SetActive(false);
            }

            // Prestige and restore use deactive() on the items, while reset and deactive() hide
            // them with SetActive(false).
            for (int i = 0; i < mDropoutItems.Count; i++)
            {
                mDropoutItems[i].deactive();
            }
        }

        private void onRestoreData(RestoreDataEvent e)
        {
            //CONGRAT THE WORLD YOU'VE JUST NEW BORN
            if (mCourierCoroutine != null)
            {
                courierDisapears();
            }

            if (mCourierEgg != null)
            {
                mCourierEgg.SetActive(false);
            }

            for (int i = 0; i < mDropoutItems.Count; i++)
            {
                mDropoutItems[i].deactive();
            }
        }

        //HELPER
        public int calcCourierDelay(bool pFirst)
        {
            // The first courier waits 60 s; later ones wait 120 s adjusted by artifact attribute
            // 43 and clamped to at least 1 s.
            if (pFirst)
            {
                return 60;
            }

            var data = GameData.getInstance();
            var artifactGr = data.getArtifactGroup();
            var artiBonus = artifactGr.getAlliesArtifactBonus();

            int value = 2 * 60;
            value = (int)LogicGeneral.calcBonusValueDirectlty(value, artiBonus.getAttribute(43), false);

            if (value <= 0)
            {
                value = 1;
            }

            return value;
        }

        public void giftGold(BigNumberAlpha pAmount, Transform pEgg = null, bool pJustWatchAds = false)
        {
            // A null amount shows nothing, not even clone coins.
            if (pAmount == null)
            {
                return;
            }

            int made = 0;

            var amount = pAmount;
            // Amounts above 10 are split into ten items worth a tenth each, so 50 gives ten items
            // of 5. An amount of exactly 10 goes to the single-item branch.
            if (pAmount.CompareTo(10) > 0)
            {
                amount = pAmount / 10f;
                for (int i = 0; i < 10; i++)
                {
                    var item = mDropoutItems.Obtain(mTempPool.transform);
                    item.gameObject.SetActive(true);

                    item.initialize(amount, CurrencyGroup.GOLD);
                    releaseItem(item, pEgg);

                    made++;
                }
            }
            else
            {
                if (pAmount.CompareTo(0) > 0)
                {
                    var item = mDropoutItems.Obtain(mTempPool.transform);
                    item.gameObject.SetActive(true);
                    item.initialize(amount, CurrencyGroup.GOLD);
                    releaseItem(item, pEgg);
                    made++;
                }
            }

            // Pads the shower to ten items; for example, an amount of 7 gives one item worth 7
            // plus nine clones, and 0 gives ten clones.
            if (made < 10)
            {
                makeCloneGolds(10 - made, pEgg);
            }
            //WATCH ADS
            if (mJustWatchAds || pJustWatchAds)
            {
                // An ad reward adds 15 more clones on top of the ten items.
                makeCloneGolds(15, pEgg);
                mJustWatchAds = false;
            }
        }

        public void giftGem(BigNumberAlpha pAmount, Transform pEgg = null, bool pJustWatchAds = false)
        {
            var cloned = 0;

            var amount = pAmount;
            // Unlike giftGold there is no null check, so pAmount must not be null.
            if (pAmount.CompareTo(10) > 0)
            {
                amount = pAmount / 10f;
                for (int i = 0; i < 10; i++)
                {
                    cloned += 1;
                    var item = mDropoutItems.Obtain(mTempPool.transform);
                    item.gameObject.SetActive(true);

                    item.initialize(amount, CurrencyGroup.GEM);
                    releaseItem(item, pEgg);
                }
            }
            else if (pAmount.CompareTo(0) > 0)
            {
                // Amounts up to 10 make one item per whole gem, each worth One.
                for (int i = 0; i < pAmount.ToInt(); i++)
                {
                    cloned += 1;
                    var item = mDropoutItems.Obtain(mTempPool.transform);
                    item.gameObject.SetActive(true);
                    item.initialize(BigNumberAlpha.One, CurrencyGroup.GEM);
                    releaseItem(item, pEgg);
                }
            }

            var total = pAmount.ToInt();
            // Extra clones cover the gap between the whole gem count and the items made, at most
            // 12. For example, 50 gems make ten split items and then 12 clones. With 3 gems, an ad
            // flag still adds no clones, because the gap is 0.
            if (mJustWatchAds || pJustWatchAds || total > cloned)
            {
                var left = total - cloned;
                if (left > 12)
                {
                    makeCloneGems(12, pEgg);
                }
                else
                {
                    makeCloneGems(left, pEgg);
                }
                // Cleared only inside this branch; without an ad and with no gap the flag is left
                // as it was.
                mJustWatchAds = false;
            }
        }

        public void giftRune(int pAmount, Transform pEgg = null)
        {
            var cur = GameData.getInstance().getCurrencyGroup();
            // The full amount is credited first, and only the visuals are capped at 30 items.
            cur.addRune(pAmount);

            if (pAmount > 30)
            {
                pAmount = 30;
            }
            for (int i = 0; i < pAmount; i++)
            {
                var item = mDropoutItems.Obtain(mTempPool.transform);
                item.gameObject.SetActive(true);

                item.initialize(null, CurrencyGroup.HOLYWATER);
                releaseItem(item, pEgg);
            }
        }

        public void throwOutGold(Vector3 pFrom, BigNumberAlpha pGold, bool pIsFake = false, int pDivideTo = 1)
        {
            if (pGold == null && !pIsFake)
            {
                return;
            }

            if (pDivideTo > 1)
            {
                // Each of the pDivideTo items is given the same pGold object, and throws alternate
                // in direction with i: even to positive x, odd to negative.
                pGold.Divide(pDivideTo);
                for (int i = 0; i < pDivideTo; i++)
                {
                    DropoutItem item = mDropoutItems.Obtain(mTempPool.transform);
                    item.SetActive(true);
                    item.initialize(pGold, CurrencyGroup.GOLD);
                    item.throwItem2(pFrom, new Vector2(UnityEngine.Random.Range(.75f, 2.5f) * Mathf.Pow(-1, i), UnityEngine.Random.Range(7f, 10f)));
                }
            }
            else
            {
                DropoutItem item = mDropoutItems.Obtain(mTempPool.transform);
                item.SetActive(true);
                item.initialize(pGold, CurrencyGroup.GOLD);
                // With the default pDivideTo of 1 the single throw goes toward positive x.
                item.throwItem2(pFrom, new Vector2(UnityEngine.Random.Range(.75f, 2.5f) * Mathf.Pow(-1, pDivideTo + 1), UnityEngine.Random.Range(7f, 10f)));
            }
        }

        internal void active()
        {
            // Only re-enables spawning; the courier appears at the next scheduled Ik_ActiveCourier
            // call.
            mActive = true;
        }

        internal void deactive()
        {
            // Hides any courier, egg and drop items, and Ik_ActiveCourier keeps polling until
            // active() is called.
            mActive = false;

            if (mCourierCoroutine != null)
            {
                courierDisapears();
            }

            if (mCourierEgg != null)
            {
                mCourierEgg.SetActive(false);
            }

            for (int i = 0; i < mDropoutItems.Count; i++)
            {
                mDropoutItems[i].SetActive(false);
            }
        }

        internal void giftCrystal(int pAmount, Transform pEggTransform)
        {
            var cur = GameData.getInstance().getCurrencyGroup();
            // The full amount is credited, while at most 25 emerald items are shown.
            cur.addCrystal(new BigNumberAlpha(pAmount));

            if (pAmount > 25)
            {
                pAmount = 25;
            }
            for (int i = 0; i < pAmount; i++)
            {
                var item = mDropoutItems.Obtain(mTempPool.transform);
                item.gameObject.SetActive(true);

                item.initialize(null, CurrencyGroup.EMERALD);
                releaseItem(item, pEggTransform);
            }
        }
    }
}
