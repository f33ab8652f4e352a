/*
 * A ScriptableObject that maps each KEY to an AudioClip by position. getSound casts the key to int
 * and indexes soundsList, so the clip order in the asset must match the enum's declaration order
 * exactly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense {
	[CreateAssetMenu(menuName = "Idle Defense/Create Sounds Collection")]
	public class SoundsCollection : ScriptableObject {

		//================================
		// Field
		//================================
		public List<AudioClip> soundsList;


		//================================
		// Sound key list
		//================================
		public enum KEY {
			/// <summary>
			/// Declaration order is the contract with soundsList: attack_arrow is 0,
			/// background_music 13 and boss_music 15. Inserting or reordering a member shifts every
			/// later index. SoundManager also parses member names from character data strings, so
			/// renaming a member silences the sounds that use it.
			/// </summary>
			attack_arrow, //0
			attack_biting,
			attack_explode,
			attack_flame,
			attack_gun,
			attack_hammer,
			attack_harp,
			attack_kicking,
			attack_kiss_explode,
			attack_spear,
			attack_sword,
			attack_thunder,
			attack_wood,
			background_music,
			bell_ring,
			boss_music,
			button_click,
			card_offer_bought,
			card_rank_up,
			casino_spin_slash,
			die_bandit,
			die_cat,
			die_dog,
			die_kid,
			die_man,
			die_old_man,
			die_old_woman,
			die_orge,
			die_pig,
			die_seafood,
			die_skeleton,
			die_woman,
			egg_explode,
			gem_drop,
			gem_gain,
			get_item,
			get_new_artifact,
			get_reward,
			go_home,
			gold_drop,
			gold_gain,
			lose,
			milestone_reach,
			open_chest,
			Opening_intro,
			pop_up,
			power_up,
			skill_cast_0,
			skill_cast_1_11,
			skill_cast_2_6,
			skill_cast_3,
			skill_cast_4_5,
			skill_cast_7,
			skill_cast_8,
			skill_cast_9,
			skill_cast_10,
			skill_cast_12,
			skill_cast_13,
			skill_cast_14,
			skill_cast_enemy_0,
			skill_cast_enemy_5,
			skill_cast_enemy_10,
			skill_cast_enemy_15,
			skill_cast_enemy_20,
			skill_cast_voice_1,
			skill_cast_world_boss_1,
			skill_cast_world_boss_2,
			splash_screen,
			tap_chicken,
			tree_turn_evil,
			tree_turn_good,
			upgrade,
			upgrade_bar_run,
			victory,
			water_drop,
			world_boss_growl,
			world_boss_idle_2
		}

		//============================================
		// Generic Function
		//============================================
		public AudioClip getSound (KEY pSoundKey) {
			// There is no bounds check, so a list shorter than the enum throws
			// ArgumentOutOfRangeException for the missing keys. A null entry is returned as it is.
			return soundsList[(int)pSoundKey];
		}

	}
}
