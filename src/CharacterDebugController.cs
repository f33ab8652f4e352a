/*
 * Exposes a character's state, stats, weapons and draw order as inspector fields for debugging.
 * init queues this component for removal through Unity's Destroy before storing the target, and
 * onManagedUpdate does nothing.
 */
using IdleDefense;
using UnityEngine;

namespace IdleDefense
{
	public class CharacterDebugController : MonoBehaviour
	{
		public bool showDebug;

		public int characterState;
		public GameCharacterType characterType;
		public int level;
		public string hp;
		public string maxhp;
		public Vector2 velocity;
		public Vector2 standingPoint;
		public string counter;
		public bool canBeTarget;
		private GameCharacterController mTarget;
		public bool insideGameView;

		public string currentWeaponType;
		public string meleeWeapon;
		public string rangeWeapon;

		public int currentZOrder;

		public void init ( GameCharacterController pTarget ) {
			Destroy ( this );
			mTarget = pTarget;
		}

		public void onManagedUpdate ( float pSecondsElapsed ) {
		}
	}
}
