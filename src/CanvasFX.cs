/*
 * Plays screen-space reward effects through static calls. Each public static play method moves the
 * one kept instance to the front of its parent's children. It then runs a private method that
 * moves a serialized particle effect to the given position, plays it and, for currency effects,
 * attaches and animates a "+value" label. Each effect type owns a single particle and label, so a
 * repeat call replays that same object at the new spot. The instance also shows a character model
 * with a white-fill flash, and HideShowOffCharacter deactivates its image again.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
using ralderix;
using Spine.Unity;

namespace IdleDefense
{
	/// <summary>
	/// Global FX
	/// </summary>
	public class CanvasFX : MonoBehaviour
	{
		/// <summary>
		/// Set by the first Awake. Every static method dereferences it, so calling one before any
		/// CanvasFX has woken throws NullReferenceException.
		/// </summary>
		static CanvasFX mInstance;

		[SerializeField]
		CustomParticleFX mGemParticle;
		[SerializeField]
		CustomParticleFX mGoldParticle;
		[SerializeField]
		CustomParticleFX mCrytalParticle;
		[SerializeField]
		CustomParticleFX mStarParticle;
		[SerializeField]
		CustomParticleFX mUpgradeParticle;

		[SerializeField]
		CustomParticleFX mGemParticleMinimal;
		[SerializeField]
		CustomParticleFX mGoldParticleMinimal;
		[SerializeField]
		CustomParticleFX mCrytalParticleMinimal;
		[SerializeField]
		CustomParticleFX mRuneParticleMinimal;
		[SerializeField]
		CustomParticleFX mStarParticleMinimal;
		[SerializeField]
		CustomParticleFX mRankUpFX;

		[SerializeField]
		AnimationCurve mTextAnimCurve;
		[SerializeField]
		Text mTxtGold;
		[SerializeField]
		Text mTxtMinimalGold;
		[SerializeField]
		Text mTxtGem;
		[SerializeField]
		Text mTxtMinimalGem;
		[SerializeField]
		Text mTxtCrytal;
		[SerializeField]
		Text mTxtMinimalCrytal;

		[SerializeField]
		Image mImgShowOffCharacter;
		[SerializeField]
		SkeletonGraphic mShowOffCharacterModel;
		[SerializeField]
		AnimationCurve mHighlightCurve;

		/// <summary>
		/// Ids of the label tweens started by animateText, kept so that the next label animation
		/// can cancel them first.
		/// </summary>
		System.Collections.Generic.List<int> mTweenIds = new System.Collections.Generic.List<int>();

		void Awake ()
		{
			// The first instance stays and survives scene loads. Any later copy, such as one in a
			// reloaded scene, destroys its own GameObject, so only one instance answers the static
			// calls.
			if (mInstance == null) {
				mInstance = this;
				DontDestroyOnLoad (gameObject);
			} else if (mInstance != null) {
				Destroy (gameObject);
			}
		}

		public static CustomParticleFX playGoldFX (Vector3 position, string pGold = "")
		{
			mInstance.PushToTop ();
			return mInstance.goldFX (position, pGold);
		}

		CustomParticleFX goldFX (Vector3 position, string pGold = "")
		{
			// An index equal to childCount is past the last slot, and Unity clamps it to the last
			// position, so this canvas renders over its siblings.
			transform.SetSiblingIndex (transform.parent.childCount);
			mGoldParticle.setPosition (position);
			mGoldParticle.play ();

			// The callback handed over hides the label; when it runs is left to autoDeactive,
			// which is given a delay of 0.
			mGoldParticle.autoDeactive (0f, () => mTxtGold.SetActive (false));
			// Parenting the label to the particle and zeroing its local position and scale starts
			// it at the effect's centre at native size, whatever it had before.
			mTxtGold.transform.SetParent (mGoldParticle.transform);
			mTxtGold.transform.localPosition = Vector3.zero;
			mTxtGold.transform.localScale = Vector3.one;

			// A null or empty value leaves the label unactivated; a value like "250" is shown as
			// "+250".
			if (!string.IsNullOrEmpty (pGold)) {
				mTxtGold.SetActive (true);
				pGold = "+" + pGold;
				mTxtGold.text = pGold;
				animateText (mTxtGold);
			}
			return mGoldParticle;
		}

		public static CustomParticleFX playGemFX (Vector3 position, string pGem = "")
		{
			mInstance.PushToTop ();
			return mInstance.gemFX (position, pGem);
		}

		CustomParticleFX gemFX (Vector3 position, string pGem = "")
		{
			transform.SetSiblingIndex (transform.parent.childCount);
			mGemParticle.setPosition (position);
			mGemParticle.play ();
			mGemParticle.autoDeactive (0f, () => mTxtGem.SetActive (false));
			mTxtGem.transform.SetParent (mGemParticle.transform);
			mTxtGem.transform.localPosition = Vector3.zero;
			mTxtGem.transform.localScale = Vector3.one;
			if (!string.IsNullOrEmpty (pGem)) {
				mTxtGem.SetActive (true);
				pGem = "+" + pGem;
				mTxtGem.text = pGem;
				animateText (mTxtGem);
			}

			return mGemParticle;
		}

		/// <summary>
		/// Same steps as goldFX for the crystal particle and label, but the value has no default
		/// here.
		/// </summary>
		CustomParticleFX crytalFX (Vector3 position, string pValue)
		{
			transform.SetSiblingIndex (transform.parent.childCount);
			mCrytalParticle.setPosition (position);
			mCrytalParticle.play ();
			mCrytalParticle.autoDeactive (0f, () => mTxtCrytal.SetActive (false));
			mTxtCrytal.transform.SetParent (mCrytalParticle.transform);
			mTxtCrytal.transform.localPosition = Vector3.zero;
			mTxtCrytal.transform.localScale = Vector3.one;

			if (!string.IsNullOrEmpty (pValue)) {
				mTxtCrytal.SetActive (true);
				pValue = "+" + pValue;
				mTxtCrytal.text = pValue;
				animateText (mTxtCrytal);
			}
			return mCrytalParticle;
		}

		public static CustomParticleFX playCrytalFX (Vector3 position, string pValue)
		{
			mInstance.PushToTop ();
			return mInstance.crytalFX (position, pValue);
		}

		public static CustomParticleFX playGoldMinimalFX (Vector3 position, string pGold = "")
		{
			mInstance.PushToTop ();
			return mInstance.goldMinimalFX (position, pGold);
		}

		CustomParticleFX goldMinimalFX (Vector3 position, string pGold = "")
		{
			transform.SetSiblingIndex (transform.parent.childCount);
			mGoldParticleMinimal.setPosition (position);
			mGoldParticleMinimal.play ();
			mGoldParticleMinimal.autoDeactive (0f, () => mTxtMinimalGold.SetActive (false));

			// Unlike the full gold effect, the minimal label is moved onto the particle only when
			// there is a value to show.
			if (!string.IsNullOrEmpty (pGold)) {
				mTxtMinimalGold.transform.SetParent (mGoldParticleMinimal.transform);
				mTxtMinimalGold.transform.localPosition = Vector3.zero;
				mTxtMinimalGold.transform.localScale = Vector3.one;
				mTxtMinimalGold.SetActive (true);
				pGold = "+" + pGold;
				mTxtMinimalGold.text = pGold;
				animateText (mTxtMinimalGold);
			}
			return mGoldParticleMinimal;
		}

		public static CustomParticleFX playGemMinimalFX (Vector3 position, string pValue = "")
		{
			mInstance.PushToTop ();
			return mInstance.gemMinimalFX (position, pValue);
		}

		CustomParticleFX gemMinimalFX (Vector3 position, string pValue)
		{
			transform.SetSiblingIndex (transform.parent.childCount);
			mGemParticleMinimal.setPosition (position);
			mGemParticleMinimal.play ();
			mGemParticleMinimal.autoDeactive (0f, () => mTxtMinimalGem.SetActive (false));
			if (!string.IsNullOrEmpty (pValue)) {
				mTxtMinimalGem.transform.SetParent (mGemParticleMinimal.transform);
				mTxtMinimalGem.transform.localPosition = Vector3.zero;
				mTxtMinimalGem.transform.localScale = Vector3.one;
				mTxtMinimalGem.SetActive (true);
				pValue = "+" + pValue;
				mTxtMinimalGem.text = pValue;
				animateText (mTxtMinimalGem);
			}

			return mGemParticleMinimal;
		}

		public static CustomParticleFX playCrytalMinimalFX (Vector3 position, string pValue = "")
		{
			mInstance.PushToTop ();
			return mInstance.crytalMinimalFX (position, pValue);
		}

		CustomParticleFX crytalMinimalFX (Vector3 position, string pValue)
		{
			transform.SetSiblingIndex (transform.parent.childCount);
			mCrytalParticleMinimal.setPosition (position);
			mCrytalParticleMinimal.play ();
			mCrytalParticleMinimal.autoDeactive (0f, () => mTxtMinimalCrytal.SetActive (false));
			if (!string.IsNullOrEmpty (pValue)) {
				mTxtMinimalCrytal.transform.SetParent (mCrytalParticleMinimal.transform);
				mTxtMinimalCrytal.transform.localPosition = Vector3.zero;
				mTxtMinimalCrytal.transform.localScale = Vector3.one;
				mTxtMinimalCrytal.SetActive (true);
				pValue = "+" + pValue;
				mTxtMinimalCrytal.text = pValue;
				animateText (mTxtMinimalCrytal);
			}

			return mCrytalParticleMinimal;
		}

		public static CustomParticleFX playStarFX (Vector3 position)
		{
			// PushToTop is not called here; starFX lifts the canvas itself with the same sibling
			// index call.
			return mInstance.starFX (position);
		}

		CustomParticleFX starFX (Vector3 position)
		{
			transform.SetSiblingIndex (transform.parent.childCount);
			mStarParticle.setPosition (position);
			mStarParticle.play ();
			// A null callback is passed because the star, rune, rank-up and upgrade effects have
			// no label to hide.
			mStarParticle.autoDeactive (0f, null);

			return mStarParticle;
		}

		public static CustomParticleFX playStarMinimalFX (Vector3 position)
		{
			mInstance.PushToTop ();
			return mInstance.starMinimalFX (position);
		}

		CustomParticleFX starMinimalFX (Vector3 position)
		{
			transform.SetSiblingIndex (transform.parent.childCount);
			mStarParticleMinimal.setPosition (position);
			mStarParticleMinimal.play ();
			mStarParticleMinimal.autoDeactive (0f, null);

			return mStarParticleMinimal;
		}

		public static CustomParticleFX playRuneMinimalFX (Vector3 position)
		{
			mInstance.PushToTop ();
			return mInstance.runeMinimalFX (position);
		}

		CustomParticleFX runeMinimalFX (Vector3 position)
		{
			transform.SetSiblingIndex (transform.parent.childCount);
			mRuneParticleMinimal.setPosition (position);
			mRuneParticleMinimal.play ();
			mRuneParticleMinimal.autoDeactive (0f, null);

			return mRuneParticleMinimal;
		}

		CustomParticleFX rankUpFX (Vector3 pPosition)
		{
			transform.SetSiblingIndex (transform.parent.childCount);
			mRankUpFX.setPosition (pPosition);
			mRankUpFX.play ();
			mRankUpFX.autoDeactive (0f, null);

			return mRankUpFX;
		}

		public static CustomParticleFX playRankUpFX (Vector3 pPosition)
		{
			mInstance.PushToTop ();
			return mInstance.rankUpFX (pPosition);
		}

		CustomParticleFX upgradeFX (Vector3 pPosition)
		{
			transform.SetSiblingIndex (transform.parent.childCount);
			mUpgradeParticle.setPosition (pPosition);
			mUpgradeParticle.play ();
			mUpgradeParticle.autoDeactive (0f, null);

			return mUpgradeParticle;
		}

		public static CustomParticleFX playUpgradeFX (Vector3 pPosition)
		{
			mInstance.PushToTop ();
			return mInstance.upgradeFX (pPosition);
		}

		void animateText (Text pText)
		{
			// Cancelling every recorded tween stops the rise and fade of any label still
			// animating, not only pText. Older labels stop where the cancel caught them.
			foreach (int id in mTweenIds)
				LeanTween.cancel (id);
		
			// Alpha is reset to 1 because an earlier fade may have left this label transparent.
			var tempColor = pText.color;
			tempColor.a = 1;
			pText.color = tempColor;
			var rect = pText.GetComponent<RectTransform> ();
			// The base height is read now, after the caller zeroed the label's position, and the
			// closure keeps it.
			float defaultY = rect.anchoredPosition.y;
			FXController.Bubble (pText.transform, 0.5f, null);
			// Rise: over 0.5 s the label is lifted by 100 × the curve value. If mTextAnimCurve
			// ends at 1, the label finishes 100 units above where it started.
			int tweenId = LeanTween.value (0, 1, 0.5f).setOnUpdate (val => {
				float progress = mTextAnimCurve.Evaluate (val);
				rect.SetY (defaultY + 100 * progress);

			}).id;
			mTweenIds.Add (tweenId);
			// Fade: after a 1 s delay, alpha falls from 1 to 0 over 1 s, so the label is invisible
			// about 2 s after the call. It writes the captured colour copy, keeping the RGB read
			// at the start.
			tweenId = LeanTween.value (1, 0, 1f).setDelay (1f).setOnUpdate (val => {
				tempColor.a = val;
				pText.color = tempColor;
			}).id;
			mTweenIds.Add (tweenId);
		}

		void showOffCharacter (SkeletonDataAsset pSkeletonData, string pSkin, bool pShowBlackLayer)
		{
			// Without skeleton data, nothing is shown or changed.
			if (pSkeletonData == null)
				return;
			mImgShowOffCharacter.SetActive (true);
			// The image GameObject is always activated, but its Image graphic draws only when
			// pShowBlackLayer is true.
			mImgShowOffCharacter.enabled = pShowBlackLayer;
			mShowOffCharacterModel.skeletonDataAsset = pSkeletonData;
			// Initialize(true) rebuilds the model from the newly assigned skeleton data.
			mShowOffCharacterModel.Initialize (true);
			mShowOffCharacterModel.material = AssetsCollection.instance.fillableWhiteMat;
			// The same material asset is both assigned and animated: _FillPhase starts at 0 and
			// then follows mHighlightCurve over 0.8 s.
			var material = AssetsCollection.instance.fillableWhiteMat;
			material.SetFloat ("_FillPhase", 0);
			// idle2 plays once, and the callback passed with it switches the model to a looping
			// idle.
			mShowOffCharacterModel.Play ("idle2", false, delegate(Spine.TrackEntry e) {
				mShowOffCharacterModel.Play ("idle", true, null, null);
			}, null);
			LeanTween.value (0, 1, 0.8f).setOnUpdate (val => {
				float progress = mHighlightCurve.Evaluate (val);
				material.SetFloat ("_FillPhase", progress);
			});
			// An unknown skin name is ignored, and the model keeps the skin it was initialised
			// with. A known one is made the initial skin, then the model is rebuilt and the skin
			// applied.
			if (mShowOffCharacterModel.Skeleton.ContainSkin (pSkin)) {
				mShowOffCharacterModel.initialSkinName = pSkin;
				mShowOffCharacterModel.Initialize (true);
				mShowOffCharacterModel.Skeleton.SetSkin (pSkin);
			}
		}

		public static void PlayShowOffCharacter (SkeletonDataAsset pSkeletonData, string pSkin, bool pShowBlackLayer = true)
		{
			mInstance.PushToTop ();
			mInstance.showOffCharacter (pSkeletonData, pSkin, pShowBlackLayer);
		}

		public static void HideShowOffCharacter ()
		{
			// Only the image GameObject is deactivated; the model itself is not touched here.
			mInstance.mImgShowOffCharacter.SetActive (false);
		}

		void PushToTop ()
		{
			// Same clamp as in each effect method: moves this canvas to the last sibling slot.
			transform.SetSiblingIndex (transform.parent.childCount);
		}
	}
}
