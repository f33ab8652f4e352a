/*
 * Drives a dropped currency pickup. initialize shows the visual for gold, gem, holy water or
 * emerald and subscribes to ground-hit and visibility callbacks, and then a drop or throw method
 * launches the item through CustomPhysic. Enabling the object starts a random timer that sets
 * autoCollectNow. Once the item has landed, the display checkers' visibility callback collects it
 * at once. onCollected credits gold or gem and then deactivates the object.
 */
using ralderix;
using Utilities.Common;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

namespace IdleDefense
{
	[RequireComponent(typeof(CustomPhysic))]
	public class DropoutItem : MonoBehaviour {

		[SerializeField] Animator mSpinGoldCoin;
		[SerializeField] Animator mSpinGem;
		[SerializeField] Animator mHolyWater;
		[SerializeField] Animator mSpinEmeral;
		[SerializeField] List<Renderer> mRenderers;

		[SerializeField] List<CheckVisible> mItemDisplay;

		private CustomPhysic mPhysic;
		private CameraFollower mCamera;

		private BigNumberAlpha mValue;
		private int mItemType;
		internal bool collected { get; private set; }

		/// <summary>
		/// manually is cleared on disable and read by onCollected to decide whether the gold pickup
		/// buff applies.
		/// </summary>
		internal bool manually;

		public const float MIN_WAIT_FOR_COLLECTING_TIME = 5.0f;
		public const float MAX_WAIT_FOR_COLLECTING_TIME = 8.0f;

		private Coroutine mWaitForCollection;
		internal bool autoCollectNow { get; private set; }

		private bool mHitGround;

		void Start () {

		}

		void OnDisable () {
			// Unsubscribing here mirrors initialize, which adds the handlers again on each call,
			// so a reused item does not stack duplicate callbacks.
			this.mItemType = -1;
			foreach (var item in this.mItemDisplay)
			{
				item.onBeCameInVisible -= this.onBeCameInVisible;
			}
			this.setOrder (0);

			this.manually = false;
		}

		void OnDestroy () {
			if (this.mPhysic != null) {
				this.mPhysic.onHitGround -= onHitGround;
			}
		}

		void OnEnable () {
			autoCollectNow = false;
			// The handle is kept so the visibility callback can stop this timer before it collects
			// early.
			mWaitForCollection = StartCoroutine (iEWaitForCollect ());

			// Rebind resets each animator to its default state, so a reused item does not resume
			// an earlier animation.
			this.mSpinGoldCoin.Rebind ();
			this.mSpinGem.Rebind ();
			this.mHolyWater.Rebind();
		}

		internal void initialize ( BigNumberAlpha pValue, int pCurrencyType ) {
			this.mValue = pValue;
			this.mPhysic = GetComponent<CustomPhysic> ();
			this.mCamera = GameObject.FindObjectOfType< CameraFollower >();

			this.mItemType = pCurrencyType;
			// Every visual is hidden first so that only the one matching the currency type is
			// shown; an unlisted type shows none.
			this.mSpinGem.SetActive(false);
			this.mSpinGoldCoin.SetActive(false);
			this.mHolyWater.SetActive(false);
			this.mSpinEmeral.SetActive (false);

			switch (this.mItemType) {
			case CurrencyGroup.GOLD:
				this.mSpinGoldCoin.SetActive(true);
				this.mSpinGoldCoin.speed = UnityEngine.Random.Range(0.9f, 1.15f);
				this.mPhysic.enableRotation = false;
				break;
			case CurrencyGroup.GEM:
				this.mSpinGem.SetActive(true);
				this.mSpinGem.speed = UnityEngine.Random.Range(0.9f, 1.15f);
				this.mPhysic.enableRotation = false;
				break;
			case CurrencyGroup.HOLYWATER:
				this.mHolyWater.SetActive(true);
				this.mHolyWater.SetInteger("state", 0);
				this.mPhysic.enableRotation = false;
			break;
			case CurrencyGroup.EMERALD:
				this.mSpinEmeral.SetActive (true);
				this.mSpinEmeral.speed = UnityEngine.Random.Range (0.9f, 1.15f);
				this.mPhysic.enableRotation = false;
				break;
			}
			// Subscribed on each initialize call; onHitGround removes itself on the first landing,
			// and OnDestroy removes it otherwise.
			this.mPhysic.onHitGround += onHitGround;

			foreach (var item in this.mItemDisplay)
			{
				// Only display checkers that are active when initialize runs get the visibility
				// handler.
				if (item.isActiveAndEnabled)
				{
					item.onBeCameInVisible += this.onBeCameInVisible;
				}
			}
	    }

		internal void DropRandomlyInCamera ( float fromHeight ) {
			this.mHitGround = false;
			this.collected = false;
			this.gameObject.SetActive(true);
			// Keeps a margin of 4 units from each camera edge: with camera x of 0 and width 20, x
			// is chosen between -6 and 6.
			var s = 4;
			float y = UnityEngine.Random.Range(-2.5f, 2.5f);
			var camSize = this.mCamera.getSize ();
			var camPos = this.mCamera.viewCamera.transform.position;
			var x1 = camPos.x - camSize.x / 2 + s;
			var x2 = camPos.x + camSize.x / 2 - s;
			var pos = new Vector2 (UnityEngine.Random.Range (x1, x2), camPos.y + y + fromHeight);
			this.transform.position = pos;
			this.transform.localScale = Vector3.one;
			var speed = new Vector2 (UnityEngine.Random.Range (-4f, 4f), -12f);
			var start = UnityEngine.Random.Range(0f, 0.5f);
			var fiction = 0.65f;
			var bounty = UnityEngine.Random.Range(3, 5);
			var deep = 1.0f;
			var gravity = new Vector2(0f, -10f);
			// Integer Range excludes its upper bound, so bounty is 3 or 4; type 2 instead uses
			// fiction 0.9 and a fixed bounty of 7.
			if (this.mItemType == 2) {
				fiction = 0.9f;
				bounty = 7;
			}
			this.mPhysic.absoluteFiction = true;
			this.mPhysic.enabled = true;
			this.mPhysic.Release(speed, fromHeight, bounty, fiction, start, deep, gravity);

			// Sorting order is the floored height times 1000, negated, so lower items draw on top.
			// With camera y of 0 and a y offset of -1.2, y minus fromHeight is -1.2 and the order
			// becomes 1200.
			this.setOrder(-Mathf.FloorToInt((this.transform.position.y - fromHeight) * 1000f));
		}

		internal void thowItem ( Vector3 pFromPoint, Vector2 pSpeed) {
			this.mHitGround = false;
			this.collected = false;

			this.transform.position = pFromPoint;

			// The random start goes where DropRandomlyInCamera passes fromHeight, with 0 in the
			// later argument, and it also offsets the draw order.
			var start = UnityEngine.Random.Range(-1f, 1f);
			var fiction = 0.65f;
			var bounty = UnityEngine.Random.Range(3, 5);
			var deep = 1.0f;
			var gravity = new Vector2(0f, -pSpeed.y);

			this.mPhysic.absoluteFiction = true;
			this.mPhysic.enabled = true;
			this.mPhysic.Release(pSpeed, start, bounty, fiction, 0f, deep, gravity);

			this.setOrder(-Mathf.FloorToInt((pFromPoint.y - start) * 1000f));
		}

		internal void throwItem2(Vector3 pFromPoint, Vector2 pSpeed) {
			this.mHitGround = false;
			this.collected = false;

			this.transform.position = pFromPoint;

			var start = UnityEngine.Random.Range(-0.65f, 0.65f);
			var fiction = 0.5f;
			var bounty = UnityEngine.Random.Range(3, 5);
			var deep = 1.0f;
			var gravity = new Vector2(0f, -pSpeed.y);

			this.mPhysic.absoluteFiction = true;
			this.mPhysic.enabled = true;
			this.mPhysic.Release(pSpeed, start, bounty, fiction, 0f, deep, gravity);

			this.setOrder(-Mathf.FloorToInt((pFromPoint.y - start) * 1000f));
		}

		internal int getItemType () { return this.mItemType; }

		internal void onCollected () {
	        // A null or zero value credits nothing, and the value is nulled after crediting so a
	        // second call adds nothing more.
	        if ( this.mValue != null && this.mValue.CompareTo ( 0f ) != 0 ) {
		        CurrencyGroup pCurrencyGroup = GameData.getInstance().getCurrencyGroup();
				if (this.mItemType == CurrencyGroup.GOLD) {
					int buffPercent = GameProperties.getInstance().getPickUpGoldBuff();
					// The buff applies only to manual pickups above 100 percent: a buffPercent of
					// 150 multiplies the value by 1.5.
					if( this.manually && buffPercent > 100)
					{
						pCurrencyGroup.addGold(this.mValue * (buffPercent / 100f));
					}
					else
					{
	                    pCurrencyGroup.addGold(this.mValue);
					}
				} else if (this.mItemType == CurrencyGroup.GEM) {
					pCurrencyGroup.addGem(this.mValue);
				}

				this.mValue = null;
			}

			this.gameObject.SetActive(false);
	    }

		internal void EnablePhysic ( bool pValue ) {
			this.mPhysic.enabled = pValue;
		}

		internal void fadeOut () {
			this.collected = true;
			// Only holy water fades to clear over one second; other currencies are just flagged as
			// collected.
			if (this.mHolyWater.gameObject.activeSelf) {
				LeanTween.color(this.mHolyWater.gameObject, Color.clear, 1f);
			}
		}

		internal void movingToIcon () {
			this.mPhysic.enabled = false;
			this.collected = true;
		}

		internal void deactive () {
	        this.mValue = null;
			if (this.mItemType == CurrencyGroup.HOLYWATER ) return;
			this.autoCollectNow = true;
		}

		private void onHitGround ( float speed ) {
			this.mHitGround = true;
			this.mPhysic.onHitGround -= onHitGround;
			switch (this.mItemType) {
			case CurrencyGroup.GEM:
			case CurrencyGroup.EMERALD:
				SoundManager.PlayBattleSFX(SoundsCollection.KEY.gem_drop);
				break;
			case CurrencyGroup.GOLD:
				SoundManager.PlayBattleSFX(SoundsCollection.KEY.gold_drop);
				break;
			case CurrencyGroup.HOLYWATER:
				SoundManager.PlayBattleSFX(SoundsCollection.KEY.water_drop);
				this.mHolyWater.SetInteger("state", 1);
				break;
			}
		}

		private void setOrder ( int pValue ) {
			if ( this.mRenderers != null ) {
				foreach ( var render in this.mRenderers ) {
					render.sortingOrder = pValue;
				}
			}
		}

		IEnumerator iEWaitForCollect() {
			var time = UnityEngine.Random.Range(MIN_WAIT_FOR_COLLECTING_TIME, MAX_WAIT_FOR_COLLECTING_TIME);
			// Dividing by game speed shortens the wait when the game runs faster: 6 seconds at
			// speed 2 becomes 3.
			time /= IdleDefense.GameProperties.getInstance().getGameSpeed();

			yield return new WaitForSeconds(time);

			autoCollectNow = true;
		}

		void onBeCameInVisible()
		{
			// Items still in the air are ignored, so this callback collects only items that have
			// landed.
			if (!this.mHitGround)
			{
				return;
			}

			if (this.mWaitForCollection != null)
			{
				StopCoroutine(mWaitForCollection);
			}
			autoCollectNow = true;
			this.collected = true;
			onCollected();
		}

	}
}
