/*
 * A ScriptableObject asset that holds editor-assigned prefab references for characters, effects,
 * backgrounds and intro cinematics, and hands them out by index or directly. It is loaded from
 * Resources and cached the first time the static instance property is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

namespace IdleDefense {

	[CreateAssetMenu(menuName = "Idle Defense/Create Prefabs Collection")]
	public class PrefabCollection : ScriptableObject {

		//===============================
		// Instance
		//===============================

		private static PrefabCollection mInstance;
		/// <summary>
		/// The first read loads the asset from "Collections/PrefabsCollection". If Resources.Load
		/// finds nothing it returns null, so the cache stays null and every later read tries the
		/// load again.
		/// </summary>
		public static PrefabCollection instance {
			get {
				if (mInstance == null){
					mInstance = Resources.Load<PrefabCollection> ("Collections/PrefabsCollection");
				} 
				return mInstance;		
			}
		}

		//========================================
		// Field
		//========================================
		public List<GameCharacterInfo> enemies;
		public List<GameCharacterInfo> allies;
		public List<Transform> alliesAvatarUI;
		public List<Transform> oneTimeFx;
		public List<Text> effectTexts;
		public List<ParticleSystem> buffFxPs;
		public List<Transform> commonFx;
		public GameCharacterInfo dummyPig;
		public ParticleSystem upgradeAlliesEffect;
		public A11Gold bountyGold;
		public A11Gold a11PickUpGold;
		public Transform fxSpeedUp;
		public SkeletonAnimation fxBossComing;
		public TowerController towerPrefab;
		public List<BackgroundController> backgrounds;
		public List<BackgroundController> bossbackgrounds;
		public List<GameCharacterInfo> eBoss;
		public SkillAura skillAura;

		[HeaderAttribute("* Intro cinematic collection")]
		public List<IntroCinematic> introsCinematic;
		public List<IntroCinematic> bossIntrosCinematic;


		//========================================
		// Function
		//========================================
		public GameCharacterInfo getEnemyPrefab (int pId) {
			// There is no bounds check here, so an id outside 0..Count-1 throws
			// ArgumentOutOfRangeException. The allies and avatar getters below behave the same
			// way.
			return enemies [pId];
		}

		public GameCharacterInfo getAlliesPrefab (int pId) {
			return allies[pId];
		}

		public Transform getAlliesAvatarUIPrefab (int pId) {
			return alliesAvatarUI[pId];
		}

		public int getTotalAlliesAvatarUIPrefab () {
			return alliesAvatarUI.Count;
		}

		public GameCharacterInfo getDummyPigPrefab () {
			return dummyPig;
		}

		public int getTotalAlliesPrefab () {
			return allies.Count;
		}

		public int getTotalEnemyPrefab () {
			return enemies.Count;
		}

		public List<Text> getEffectTexts () {
			return effectTexts;
		}

		/// <summary>
		/// pBossMode picks the boss list or the normal list. Unlike the other getters, an
		/// out-of-range index returns null instead of throwing: with three intros, index 3 or -1
		/// gives null.
		/// </summary>
		public IntroCinematic getIntro (int pIndex, bool pBossMode) {
			if (!pBossMode) {
				if (pIndex < 0 || pIndex >= introsCinematic.Count) {
					return null;
				}
				return introsCinematic [pIndex];
			} else {
				if (pIndex < 0 || pIndex >= bossIntrosCinematic.Count) {
					return null;
				}
				return bossIntrosCinematic [pIndex];
			}
		}
	}
}
