/*
 * A MonoBehaviour that only holds a GameManager reference and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Events;

namespace IdleDefense {
  public class TapController : MonoBehaviour {

    public GameManager gameManager;

  }
}
