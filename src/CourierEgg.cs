/*
 * Drops an egg with a downward speed onto a ground line. When it lands, it plays the explosion
 * animation. onExplosion and a star effect fire on the animation's event, and the egg is hidden
 * when the animation completes.
 */
using System;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace IdleDefense {
  public class CourierEgg : MonoBehaviour {
    [SerializeField, SpineAnimation]
    private string mIdleAnim;
    [SerializeField, SpineAnimation]
    private string mExplosionAnim;
    [SerializeField]
    private SkeletonAnimation mSkeleton;
    [SerializeField]
    private CustomPhysic mPhysic;

    public Action onExplosion;

    public void fall() {
      // The sorting order works out to -(y - (y + 2)) * 1000 = 2000.
      float lGroundY = transform.position.y + 2f;
      mSkeleton.Play(mIdleAnim, true);
      Vector2 lSpeed = new Vector2(0, -8f);
      mPhysic.Release(lSpeed, lGroundY);
      mPhysic.onHitGround += onHitGround;
      mSkeleton.GetComponent<MeshRenderer>().sortingOrder = -Mathf.FloorToInt((transform.position.y - lGroundY) * 1000);
    }

    void Update() {
      mSkeleton.timeScale = GameProperties.getInstance().getGameSpeed();
    }

    void onHitGround(float pSpeed) {
      // Unsubscribes before exploding, so each fall triggers one explosion.
      mPhysic.onHitGround -= onHitGround;
      explode();
    }

    void explode() {
      mSkeleton.Play(mExplosionAnim, false, (TrackEntry tracker) => {
        gameObject.SetActive(false);
      }, (TrackEntry trackEntry, Spine.Event e) => {
        if (onExplosion != null) {
          onExplosion();
        }
        ralderix.FXController.PlayStarFX(transform);
      });
      SoundManager.getInstance().onChickenEggExplode();
    }
  }
}
