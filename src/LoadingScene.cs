/*
 * Runs the loading screen: it keeps one instance, starts game initialisation, and on load() runs a
 * coroutine that moves the progress bar forward through four phases. The phases are loading the
 * "Game" scene with activation held back, preloading troops, preloading enemies, and padding time
 * so the screen lasts about 2.5 seconds. Progress goes through an observed integer percentage
 * whose change handler only ever raises the fill. When the phases end, the bar is replaced by a
 * tap button, and pressing it lets the held scene activate.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using Utilities.Common;

namespace IdleDefense {
    public class LoadingScene : MonoBehaviour {

        private static LoadingScene mInstance;
        public static LoadingScene instance {
            get{
                return mInstance;
            }
        }

        public Transform background;
        public GameObject progressBar;
        public Image imgProgress;
        public Text mTxtConnect;
        public Button btnTapAnyWhere;

        private bool mDidLoadIntro;
        private AsyncOperation mLoadingProgress;
        private ObservedValue<int> mLoadingFill;
        bool lostConnect;
        /// <summary>
        /// The first instance becomes the singleton; any later copy destroys its own GameObject.
        /// </summary>
        void Awake(){
            if (mInstance == null) {
                mInstance = this;
            } else if(mInstance != this){
                Destroy(gameObject);
            }
        }

        void Start() {
            background.SetActive(true);

            progressBar.SetActive(true);
            btnTapAnyWhere.SetActive(false);
            btnTapAnyWhere.onClick.AddListener(btnTapAnyWhere_Pressed);
            GameInit.instance.init ();

            // mLoadingFill is created here, so load must not run before Start.
            mLoadingFill = new ObservedValue<int> (0);
            mLoadingFill.onValueChange = onLoading;
            imgProgress.fillAmount = 0;
        }

        public void waitForConnection(bool pValue){
            mTxtConnect.SetActive (pValue);
        }

        public void load(){
            this.StartCoroutine (iELoad());
        }

		public void showLoadingBarText(string pContent)
		{
			mTxtConnect.text = pContent;
		}


		public void lostConnectToSever(bool pConnect)
		{
			lostConnect = pConnect;
		}

        private void onLoading()
        {
            // Converts the percentage to a 0–1 fill and only moves forward, e.g. 55 replaces a
            // fill of 0.40, but 30 is ignored.
            float fill = mLoadingFill.Value / 100f;
			if (fill > imgProgress.fillAmount)
                imgProgress.fillAmount = fill;
        }

		private IEnumerator iELoad(){
            imgProgress.fillAmount = 0;
            float startTime = Time.time;
            float currentProgress = 0;
            float ratio = 0.2f;

            mLoadingProgress = SceneManager.LoadSceneAsync("Game");

            if (mLoadingProgress != null) {
                mLoadingProgress.allowSceneActivation = false;
                float progress = 0;

                while (progress < 1) {
                    // While activation is held, Unity's async progress stops at 0.9, so dividing
                    // by 0.9 maps it to 0–1 and lets the loop end. This phase is capped at 20% of
                    // the bar.
                    progress = Mathf.Clamp01(mLoadingProgress.progress / 0.9f);
                    float fill = currentProgress + progress * ratio;
                    if (fill > 0.2f) fill = 0.2f;
                    mLoadingFill.Value = (int)(fill * 100);
                    yield return null;
                }
            }


            // The shares add up to the full bar: 20% for the scene, 35% for troops, 35% for
            // enemies and 10% for padding, so currentProgress is 0.9 before the last phase.
            currentProgress += ratio;
            ratio = 0.35f;
            yield return StartCoroutine(PreloadManager.instance.iEPreLoadTroops(
                (progress) => {
                    mLoadingFill.Value = (int)(currentProgress * 100 + progress * ratio * 100);
                }
            ));

            currentProgress += ratio;
            ratio = 0.35f;
            yield return StartCoroutine(PreloadManager.instance.iEPreloadEnemies(
                (progress) => {
                    mLoadingFill.Value = (int)(currentProgress * 100 + progress * ratio * 100);
                }
            ));

            currentProgress += ratio;
            ratio = 0.1f;
            // Pads the loading to 2.5 seconds from the start, e.g. if load began at t=10 and it is
            // now t=11.8, the bar moves from 90 toward 100 over 0.7 s. If the time has already
            // passed, the fill is set to 1 directly.
            float remainTime = (startTime + 2.5f) - Time.time;
            float elapsedTime = 0;
            if (elapsedTime < remainTime) {
                while (elapsedTime < remainTime) {
                    float progress = Mathf.Clamp01(elapsedTime / remainTime);
                    mLoadingFill.Value = (int)(currentProgress * 100 + progress * ratio * 100);
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
            }else {
                imgProgress.fillAmount = 1;
            }
            Utils.collectGC();
            yield return new WaitForSeconds(0.2f);
            progressBar.SetActive(false);
            btnTapAnyWhere.SetActive(true);
        }


        private void btnTapAnyWhere_Pressed()
        {
            // Lets the scene load that was held back in iELoad complete its activation.
            mLoadingProgress.allowSceneActivation = true;
			RFirebaseManager.LogEvent ("pass_home", false, true);
        }
    }
}
