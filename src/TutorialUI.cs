/*
 * Controls the tutorial overlay: an input-blocking layer, a focus hole, a pointing arrow and a
 * message board, along with deciding which tutorials to start. init, called by GameScene, sets the
 * Canvas camera, creates the TutorialManager with the game manager and this UI, and starts
 * tutorials; refresh restarts them. Most visual setters return this so calls can be chained, as
 * hideAll does. Tweens use setIgnoreTimeScale(true), so they run independently of Time.timeScale.
 * All hole tweens target the hole's GameObject, so a new focusTo or stopSwipeFocus cancels
 * whatever is running on it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;

namespace IdleDefense {
	public class TutorialUI : MonoBehaviour {
		public FocusFX focusFX;
		public Image blockInputLayer;
		public Text message;
		public RectTransform messageBoard;
		public RectTransform tutArrow;
		private GameScene mGameScene;
		private TutorialManager mTutorialManager;
		public Animator arrowAnimator;
		public Button btnSkipTutorial;

        private GameData mGameData{
            get{ return GameData.getInstance ();}
        }

		/// <summary>
		/// Side of the target where the arrow or board goes. With None, showMessage puts the board
		/// at the origin and showArrow puts the arrow on the target's own position without rotating
		/// it.
		/// </summary>
		public enum FocusAlign {
			None,
			Left,
			Right,
			Bottom,
			Top,
			TopLeft,
			TopRight,
			BottomLeft,
			BottomRight
		}

		/// <summary>
		/// Toggles only the Image's enabled flag, which isBlockInput reads back; setSceneVisible
		/// changes the same layer's visibility instead.
		/// </summary>
		public TutorialUI setBlockInput(bool pBlock){
			blockInputLayer.enabled = pBlock;
			return this;
		}


		public TutorialUI setFocusFXVisble(bool pVisible){
			UIHelper.setVisible (focusFX, pVisible);
			return this;
		}

		public TutorialUI setMessageVisible(bool pVisible){
            UIHelper.setVisible(messageBoard, pVisible);
			return this;
		}

		public TutorialUI setTutArrowVisible(bool pVisible){
			enableArrowAnimation (pVisible);
            UIHelper.setVisible(tutArrow, pVisible);
			return this;
		}

		public TutorialUI setSceneVisible(bool pVisible){
            UIHelper.setVisible(blockInputLayer, pVisible);
			return this;
		}

		public void enableArrowAnimation(bool pValue){
			// Rebind resets the Animator before it is switched on or off, so the arrow animation
			// starts again from its initial state.
			arrowAnimator.Rebind();
			arrowAnimator.enabled = pValue;
		}


        public void init(GameScene pGameScene){
            // Assigns the UI camera only when the Canvas has none set.
            if (GetComponent<Canvas>().worldCamera == null)
            {
                GetComponent<Canvas>().worldCamera = CameraRenderer.instance.getUICamera();
            }
			this.mGameScene = pGameScene;
			// mTutorialManager stays null until this runs, so refresh and launches require init
			// first.
			TutorialManager.newInstance (mGameScene.gameManager, this);
			mTutorialManager = TutorialManager.getInstance ();
			// The unlock handler is registered only while tutorial 2 is incomplete.
			if (!mGameData.tutGroup.isTutCompleted(2)) {
				RGame.addListener<UnlockNewCharactersEvent> (onUnlockNewCharacter);
			}
		
			startTutorial ();
		}

		// Use this for initialization
		void Start () {
			btnSkipTutorial.onClick.AddListener (btnSkipTutorial_Pressed);
		}

		internal void refresh ()
		{
			mTutorialManager.refresh ();
            // Removing before the conditional re-add makes the registration after refresh depend
            // only on whether tutorial 2 is complete now.
            RGame.removeListener<UnlockNewCharactersEvent>(onUnlockNewCharacter);
			if (!mGameData.tutGroup.isTutCompleted(2)) {
                RGame.addListener<UnlockNewCharactersEvent> (onUnlockNewCharacter);
			}
			// Clears any input block left on before tutorials restart.
			setBlockInput (false);
			startTutorial ();
		}

		private void startTutorial(){
			if (!mGameData.playTrackingGroup.sentStartTutorial) {
				// The flag stores LogEvent's result, so the event is retried on each start until a
				// call returns true.
				mGameData.playTrackingGroup.sentStartTutorial = RFirebaseManager.LogEvent ("start_tutorial", false, true);
			}
			// Tutorial 9 is launched with a 0.5 second delay; 0 and 1 are only put into waiting,
			// and only if incomplete.
			lauchTutorial (9,0.5f);
			waitTutorial (0);
			waitTutorial (1);
		}


		public void lauchTutorial(int pTutID, float pLaunchDelay){
			// Passes CoroutineUtil a delegate that triggers the first matching tutorial, plus a
			// condition that is true while MenuUI is not processing a milestone. A tutorial
			// triggers only if it is neither completed nor ready, and readiness counts as false
			// for IDs 12, 11, 0 and 1. Example: pTutID 2 that is not completed and not ready gets
			// a 1 second delay and is triggered.
			Utilities.Common.CoroutineUtil.WaitUntilCondition(GetInstanceID(), ()=> {
				
				foreach (var tutorial in mTutorialManager.getTutorials ()) {
					int ID = tutorial.getId ();
					if (ID == pTutID) {
						bool isCompleted = tutorial.isCompleted();
						bool isReady = tutorial.isReady();
						if(pTutID == 12 || pTutID == 11 || pTutID == 0 || pTutID == 1){
							isReady = false;
						}
						if (!isCompleted && !isReady) {
							tutorial.setDelay (pLaunchDelay);
							tutorial.trigger ();
							return;
						}
					}
				}
			}, ()=> {
				return !MenuUI.instance.isProcessingMilestone();
			});
		}

		private void waitTutorial(int pTutID){
			// Calls wait on the first incomplete tutorial with the given ID; completed or absent
			// IDs do nothing.
			foreach (var tutorial in mTutorialManager.getTutorials ()) {
				int ID = tutorial.getId ();
				bool isCompleted = tutorial.isCompleted();
				if (ID == pTutID && !isCompleted) {
					tutorial.wait ();
					return;
				}
			}
		}


		public void stopTutorial(){
			mTutorialManager.deactiveAll ();
		}


		public  TutorialUI pointTo(Vector2 pPosition, Vector2 pSize){
			Image hole = focusFX.hole;
            // Moves the hole in world space but keeps its own z, then sets its size with no
            // animation.
            hole.transform.position = new Vector3(pPosition.x, pPosition.y, hole.transform.position.z);
			RectTransform rt = hole.GetComponent<RectTransform>();
            rt.sizeDelta = pSize;
			return this;
		}


		/// <summary>
		/// Jumps the hole to pPosition at pStartSize, then tweens its size to pEndSize over
		/// pDuration seconds. Input is blocked from the start of the tween until it completes, when
		/// pFinished runs. The cancel first stops any earlier focus or swipe tween on the hole.
		/// </summary>
		public  TutorialUI focusTo(Vector2 pPosition, Vector2 pStartSize, Vector2 pEndSize, float pDuration, Action pFinished){
			setFocusFXVisble (true);
			pointTo (pPosition, pStartSize);
			Image holder = focusFX.hole;
			RectTransform holderRT = holder.GetComponent<RectTransform>();
            
            LeanTween.cancel(holder.gameObject);
			LeanTween.size (holderRT, pEndSize, pDuration).setIgnoreTimeScale(true).setOnStart (()=>{
				blockInputLayer.enabled = true;
			}).setOnComplete (()=>{
				blockInputLayer.enabled = false;
				if(pFinished != null){
					pFinished();
				}
			}	);
			return this;
		}

		public  TutorialUI focusTo(Transform pTarget, Vector2 pStartSize, Vector2 pEndSize, float pDuration, Action pFinished){
			setFocusFXVisble (true);
			Image holder = focusFX.hole;
			RectTransform holderRT = holder.GetComponent<RectTransform>();

			// setOnUpdate re-centres the hole on the target on every tween frame, so a moving
			// target stays framed while the size animates.
			focusFX.hole.transform.position = pTarget.transform.position;
			holderRT.sizeDelta = pStartSize;

			LeanTween.cancel(holder.gameObject);
			LeanTween.size (holderRT, pEndSize, pDuration).setIgnoreTimeScale(true).setOnStart (()=>{
				blockInputLayer.enabled = true;
			}).setOnUpdate((Vector2 val) =>{                
				holder.transform.position = pTarget.transform.position;
            }).setOnComplete (()=>{
				blockInputLayer.enabled = false;
				if(pFinished != null){
					pFinished.Invoke();
				}
			}	);
			return this;
		}

		/// <summary>
		/// Example with a 200 by 100 target and the default ratio of 1.5: an active hole becomes
		/// 300 by 150, while an inactive one takes 200 by 100 unscaled. The hole is then centred on
		/// the target.
		/// </summary>
		public void setFocusTarget(Transform ptarget, float sizeRatio = 1.5f){
			RectTransform holderRT = ptarget.GetComponent<RectTransform>();
			if (focusFX.holeRt.gameObject.activeInHierarchy) {
				focusFX.holeRt.sizeDelta = holderRT.sizeDelta * sizeRatio;
				
			} else {
				focusFX.holeRt.sizeDelta = holderRT.sizeDelta;
			}
			focusFX.holeRt.position = ptarget.transform.position;
		}
			
		public void setFocusSize(Vector2 pSize){
			RectTransform holderRT = focusFX.hole.GetComponent<RectTransform>();
			holderRT.sizeDelta = pSize;
		}
			
		public  TutorialUI showMessage(string pMessage, FocusAlign pAlignToArrow = FocusAlign.None, bool pCanSkip = false){
			// The board is reset to 850 by 320 first, because the offsets below use its size.
			setBoardSize (850f,320f);
			// Offsets start from the arrow's anchored position and place the board half of each
			// size away. Example: Left with a 100-wide arrow moves x left by 425 + 50 = 475.
			Vector2 targetPosition = tutArrow.anchoredPosition;
			Vector2 newPosition = targetPosition;
			switch (pAlignToArrow) {
			case FocusAlign.Left:
				{
					newPosition.x -= messageBoard.sizeDelta.x/2 + tutArrow.sizeDelta.x/2;
					break;
				}
			case FocusAlign.Right:
				{
					newPosition.x += messageBoard.sizeDelta.x/2 + tutArrow.sizeDelta.x/2;
					break;
				}
			case FocusAlign.Top:
				{
					newPosition.y += messageBoard.sizeDelta.y/2 + tutArrow.sizeDelta.y/2;
					break;
				}
			case FocusAlign.Bottom:
				{
					newPosition.y -= messageBoard.sizeDelta.y/2 + tutArrow.sizeDelta.y/2;
					break;
				}
			case FocusAlign.BottomLeft:
				{
					newPosition.y -= messageBoard.sizeDelta.y/2 + tutArrow.sizeDelta.y/2;
					newPosition.x -= messageBoard.sizeDelta.x/2 + tutArrow.sizeDelta.x/2;
					break;
				}
			case FocusAlign.BottomRight:
				{
					newPosition.x += messageBoard.sizeDelta.x/2 + tutArrow.sizeDelta.x/2;
					newPosition.y -= messageBoard.sizeDelta.y/2 + tutArrow.sizeDelta.y/2;
					break;
				}
			case FocusAlign.TopLeft:
				{
					newPosition.y += messageBoard.sizeDelta.y/2 + tutArrow.sizeDelta.y/2;
					newPosition.x -= messageBoard.sizeDelta.x/2 + tutArrow.sizeDelta.x/2;
					break;
				}
			case FocusAlign.TopRight:
				{
					newPosition.y += messageBoard.sizeDelta.y/2 + tutArrow.sizeDelta.y/2;
					newPosition.x += messageBoard.sizeDelta.x/2 + tutArrow.sizeDelta.x/2;
					break;
				}
			case FocusAlign.None:
				{
					newPosition = Vector2.zero;
					break;
				}
		}
        btnSkipTutorial.SetActive(pCanSkip);
		return showMessage (pMessage, newPosition, pCanSkip);
	}

	public TutorialUI setBoardSize(float pBoardWith, float pBoardHeight){
			messageBoard.sizeDelta = new Vector2 (pBoardWith, pBoardHeight);
			return this;
		}

		/// <summary>
		/// Positions and shows the board, sets the text, and shows the skip button only when
		/// pCanSkip is true.
		/// </summary>
		public  TutorialUI showMessage(string pMessage, Vector2 pPosition, bool pCanSkip = false){
			messageBoard.anchoredPosition = pPosition;
			setMessageVisible (true);
			message.text = pMessage;
            btnSkipTutorial.SetActive(pCanSkip);
            return this;
		}


		public  TutorialUI showArrow(FocusAlign pAlign, Vector2 pCustomSize = new Vector2()){
		// Caches the hole's RectTransform on first use.
		if(focusFX.holeRt == null){
			focusFX.holeRt = focusFX.hole.GetComponent<RectTransform>();
		}
		return showArrow(focusFX.holeRt, pAlign, pCustomSize);
	}
	/// <summary>
	/// Places the arrow beside pTarget, half the arrow size plus half the target size away on each
	/// aligned axis, and rotates it. A zero pcustomTargetSize means pTarget's own size is used.
	/// Example: Top with an 80-high arrow over a 200-high target raises it 40 + 100 = 140. Any
	/// exception hides the arrow and is logged instead of being thrown.
	/// </summary>
	public  TutorialUI showArrow(RectTransform pTarget, FocusAlign pAlign, Vector2 pcustomTargetSize = new Vector2()){
		try{
			setTutArrowVisible(true);
			Vector2 arrowSize = tutArrow.sizeDelta;
			
			Vector2 targetPosition = pTarget.anchoredPosition;
			Vector2 targetSize = pTarget.sizeDelta;
			Vector2 pivot = pTarget.pivot;
			if(pcustomTargetSize != new Vector2()){
				targetSize = pcustomTargetSize;
			}
			switch(pAlign){
			case FocusAlign.Top:
				{
					targetPosition.y += arrowSize.y/2 + targetSize.y/2;
					tutArrow.transform.eulerAngles = new Vector3(0, 0, 0);
					break;
				}
			case FocusAlign.Right:
				{
					targetPosition.x += arrowSize.x/2 + targetSize.x/2;
					tutArrow.transform.FlipX(-1);
					tutArrow.transform.eulerAngles = new Vector3(0, 0, -90);
					break;
				}
			case FocusAlign.Bottom:
				{
					targetPosition.y -= arrowSize.y/2 + targetSize.y/2;
					tutArrow.transform.eulerAngles = new Vector3(0, 0, 180);
					break;
				}
			case FocusAlign.Left:
				{
					targetPosition.x -= arrowSize.x/2 + targetSize.x/2;
					tutArrow.transform.eulerAngles = new Vector3(0, 0, 90);
					break;
				}
			case FocusAlign.TopRight:
				{
					targetPosition.y += arrowSize.y/2 + targetSize.y/2;
					targetPosition.x += arrowSize.x/2 + targetSize.x/2;
					tutArrow.transform.eulerAngles = new Vector3(0, 0, -45);
					break;
				}
			case FocusAlign.TopLeft:
				{
					targetPosition.y += arrowSize.y/2 + targetSize.y/2;
					targetPosition.x -= arrowSize.x/2 + targetSize.x/2;
					tutArrow.transform.eulerAngles = new Vector3(0, 0, 45);
					break;
				}
			case FocusAlign.BottomRight:
				{
					targetPosition.y -= arrowSize.y/2 + targetSize.y/2;
					targetPosition.x += arrowSize.x/2 + targetSize.x/2;
					tutArrow.transform.eulerAngles = new Vector3(0, 0, 235);
					break;
				}
			case FocusAlign.BottomLeft:
				{
					targetPosition.y -= arrowSize.y/2 + targetSize.y/2;
					targetPosition.x -= arrowSize.x/2 + targetSize.x/2;
					tutArrow.transform.eulerAngles = new Vector3(0, 0, -235);
					break;
				}
				
			}
			tutArrow.anchoredPosition = targetPosition;
			}
		catch(Exception pEx){
			setTutArrowVisible(false);
			Debug.LogError(pEx.ToString());
			FabricManager.LogError("My Custom Exception", "TutorialScene:showArrow", pEx.StackTrace);
		}

		return this;
	}
	public  TutorialUI swipeFocus(Transform pFrom, Transform pTo, bool pLoop, FocusAlign pAlign){

		// Duration is the world distance times 0.25, so 4 units take 1 second. Each update places
		// the arrow beside the moving hole with its animation off. When pLoop is set, the method
		// calls itself on completion, which snaps the hole back to pFrom.
		float durationSwipe = Vector3.Distance (pFrom.position, pTo.position)* 0.25f;
		focusFX.hole.transform.position = pFrom.transform.position;
		LeanTween.move (focusFX.hole.gameObject, pTo, durationSwipe).setIgnoreTimeScale(true)
			.setOnUpdate(val=>{showArrow(pAlign); enableArrowAnimation(false);})
				.setOnComplete(()=>{ if(pLoop){ swipeFocus(pFrom, pTo, pLoop, pAlign);}});
		return this;
	}

	/// <summary>
	/// Cancelling the hole's tweens also ends any loop, since each new pass starts only from a
	/// completion callback.
	/// </summary>
	public void stopSwipeFocus(){
		enableArrowAnimation (true);
		LeanTween.cancel (focusFX.hole.gameObject);
	}
	public TutorialUI swipeArrow(Vector2 pTargetSize,Transform pFrom, Transform pTo, bool pLoop, FocusAlign pAlign){
		// The first pass starts from wherever the hole is; each loop resets it to pFrom. Arrow
		// spacing uses pTargetSize.
		float durationSwipe = Vector3.Distance (pFrom.position, pTo.position)* 0.25f;
		showArrow (pAlign, pTargetSize);
		LeanTween.move (focusFX.hole.gameObject, pTo, durationSwipe).setIgnoreTimeScale(true)
			.setOnUpdate(val=>{showArrow(pAlign, pTargetSize);enableArrowAnimation(false);})
				.setOnComplete(()=>{ if(pLoop){ focusFX.hole.transform.position = pFrom.transform.position; swipeArrow(pTargetSize, pFrom, pTo, pLoop, pAlign);}});
		return this;
	}


	public TutorialUI hideAll(){
			// The input-blocking layer is left as it is.
			setMessageVisible (false).setFocusFXVisble (false).setTutArrowVisible (false);
			return this;
		}

		public bool isBlockInput(){
			return blockInputLayer.enabled;
		}

		private void btnSkipTutorial_Pressed(){
			mTutorialManager.skipTutorial ();
		}

		private void  onUnlockNewCharacter(UnlockNewCharactersEvent e){
			// Removing itself first means the handler runs once per registration, and then
			// tutorial 2 launches with a 1 second delay.
			RGame.removeListener<UnlockNewCharactersEvent> (onUnlockNewCharacter);
			lauchTutorial (2, 1f);
		}
	}
}
