using System;
using UnityEngine;
using Spine.Unity;
using Spine;
using Utilities.Common;

namespace IdleDefense {
  /// <summary>
  /// The courier is responsbile for running around the screen.
  /// The player can tap the courier once while it is running.
  /// </summary>
  public class Courier : MonoBehaviour {
    [SpineAnimation]
    public string runAnimation = "run";
    [SpineAnimation]
    public string tapAnimation = "tap";

    public Action onHit;

    public SkeletonAnimation animation;
    [SerializeField]
    private Transform mCenterPoint;

    public bool allowGetHit = true;
    public bool moving = true;

    private Vector3 mPreviousPosition, mCurrenPostion;
    private Vector2 mVelocity;

    /// <summary>
    /// Input is read as blocked while the UI has input locked; Update then freezes both facing and
    /// tapping.
    /// </summary>
    private bool mIsBlockInput { get { return SuperUI.instance.isLockInput(); } }

    void run() {
      animation.PlayFromStart(runAnimation, true);
    }

    void tap() {
      animation.PlayFromStart(tapAnimation, true, (TrackEntry entry) => {
        run();
      });
    }

    void Start() {
      mCurrenPostion = transform.position;
      run();
    }

    void OnEnable() {
      moving = true;
      run();
    }

    /// <summary>
    /// The velocity comes only from the frame-to-frame change in position, so a courier that is not
    /// moving gives a zero vector and faces as if moving right.
    /// </summary>
    void Update() {
      if (!moving || mIsBlockInput) {
        return;
      }
      animation.timeScale = GameProperties.getInstance().getGameSpeed();
      mCurrenPostion = transform.position;
      // get velocity
      mVelocity = (mCurrenPostion - mPreviousPosition).normalized;
      mPreviousPosition = mCurrenPostion;
      if (mVelocity.x >= 0) {
        transform.FlipX(-1);
      } else {
        transform.FlipX(1);
      }
      // Facing keeps updating after a hit, but touches are ignored until allowGetHit is set again
      // from outside.
      if (!allowGetHit) {
        return;
      }
      if (MenuUI.instance.isThereAnyPanelActive() || TutorialManager.getInstance().isProcessing()) {
        return;
      }
      checkTouch();
    }

    /// <summary>
    /// Checks the touches that began this frame against the courier's position.
    /// </summary>
    void checkTouch() {
      // Only touches that begin this frame count, so a held finger cannot hit twice. The hit box
      // is a square reaching 1.75 world units each way from the centre point.
      if (SuperUI.instance.isLockInput()) return;

      // loop over every touch found
      for (int i = 0; i < Input.touchCount; i++) {
        Touch touch = Input.GetTouch(i);
        if (touch.phase == TouchPhase.Began) {
          // Convert screen position to world position
          // Convert Vector3 to vector2
          Ray lRay = Camera.main.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y));
          Vector2 touchPosition = lRay.origin;
          float lOffsetX = Mathf.Abs(touchPosition.x - mCenterPoint.position.x);
          if (lOffsetX < 1.75f) {
            float lOffsetY = Mathf.Abs(touchPosition.y - mCenterPoint.position.y);
            if (lOffsetY < 1.75f) {
              hit();
            }
          }
        }
      }
    }
    /// <summary>
    /// This method is to override touch with normal mouse click. Mainly for testing in Play Mode.
    /// </summary>
    void checkMouse() {
      if (SuperUI.instance.isLockInput()) return;
      if (Input.GetMouseButtonDown(0)) {
        // Convert screen position to world position
        // Convert Vector3 to vector2
        Ray lRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector2 touchPosition = lRay.origin;
        float lOffsetX = Mathf.Abs(touchPosition.x - mCenterPoint.position.x);
        if (lOffsetX < 1.75f) {
          float lOffsetY = Mathf.Abs(touchPosition.y - mCenterPoint.position.y);
          if (lOffsetY < 1.75f) {
            hit();
          }
        }
      }
    }

    /// <summary>
    /// Clears allowGetHit and moving so the reward fires once; OnEnable sets moving again but
    /// leaves allowGetHit false.
    /// </summary>
    void hit() {
      if (onHit != null) {
        onHit();
      }
      allowGetHit = false;
      moving = false;
      tap();
      SoundManager.PlayUISFX(SoundsCollection.KEY.bell_ring);
    }

  }
}
