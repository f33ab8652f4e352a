using UnityEngine;
using ralderix;

namespace IdleDefense {
  /// <summary>
  /// Responsible for checking position and update character's Z order.
  /// </summary>
  public class ZOrderController : MonoBehaviour {
    /// <summary>
    /// The character.
    /// </summary>
    private GameCharacterController mCharacter;
    /// <summary>
    /// The current Z order of the character bound to this controller.
    /// </summary>
    private int mCurrentZOder;
    //a deviation to the checking position before calculating the Z order.
    private Vector3 mDeviation = Vector3.zero;

    public int getCurrentZOrder() {
      return mCurrentZOder;
    }

    public ZOrderController setDeviation(Vector3 pDeviation) {
      mDeviation = pDeviation;
      return this;
    }

    public void init(GameCharacterController pCharacter) {
      mCharacter = pCharacter;
    }

    /// <summary>
    /// Returns true when the order changed or pForce is set. The new order is also written to the
    /// character info and its aura so they sort the same way.
    /// </summary>
    public bool updateZ(bool pForce = false) {
      int lNewZOrder = calcZOrder(transform.position + mDeviation);
      if (mCurrentZOder != lNewZOrder || pForce) {
        mCurrentZOder = lNewZOrder;
        //save character current z order to it's data.
        GameCharacterInfo lCharacterInfo = mCharacter.getGameCharacterInfo();
        lCharacterInfo.setZOrder(mCurrentZOder);

        //update aura z order
        SkillAura lAura = lCharacterInfo.getSkillAura();
        if (lAura) {
          lAura.sortZOrder(mCurrentZOder);
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Higher on screen sorts further back: y = 1.2345 gives floor(1234.5) = 1234, so the order is
    /// -1234. The 1000 scale keeps millimetre-level differences distinct.
    /// </summary>
    public static int calcZOrder(Vector3 pPosition) {
      return -MathUtils.floorToInt(pPosition.y * 1000);
    }

    public static int calcZOrder(Transform pTransform) {
      return calcZOrder(pTransform.position);
    }
  }
}
