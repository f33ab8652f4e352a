/*
 * Manages character skins. Definitions from the skins JSON resource are sorted and wrapped in
 * SkinData, each with a persisted unlocked flag. Each skin is indexed both by skin id in a child
 * group and per character in a dictionary. After loading, postLoad unlocks the rank-based skins a
 * character already qualifies for and equips one if none is equipped. SkinData handles equipping
 * through the owning CharacterData, gem purchases and a cached icon. SkinsGroup also relocks paid
 * skins and lists event gem skins.
 */
using System.Collections.Generic;
using System;
using ralderix;
using UnityEngine;

namespace IdleDefense {

    [System.Serializable]
    public class SkinDefinition : IComparable<SkinDefinition> {
        /// <summary>
        /// Also used as the SkinData id, so it must be unique for GetSkin to find each skin.
        /// </summary>
        public int skinId;

        public int characterId;
        public string skinName;
        public string displayName;
        /// <summary>
        /// One of the SkinsGroup CONDITION_ values; unlockValue holds a rank for CONDITION_RANK and
        /// a gem cost for CONDITION_PAY_GEM.
        /// </summary>
        public int unlockCondition;
        public int unlockValue;
        /// <summary>
        /// Combined with characterId to build the icon sprite name.
        /// </summary>
        public int order;
        /// <summary>
        /// Optional gem price that lets a rank skin be bought early; a value of 0 or less disables
        /// it.
        /// </summary>
        public int gemPrice;

        /// <summary>
        /// Skins sort by unlock condition first; within one condition unlockValue is compared
        /// against the other skin's unlockValue.
        /// </summary>
        public int CompareTo(SkinDefinition other) {
            if (unlockCondition == other.unlockCondition) {
                return unlockValue.CompareTo(other.unlockValue);
            } else {
                return unlockCondition.CompareTo(other.unlockCondition);
            }
        }

        /// <summary>
        /// Matches a substring of skinName with case-sensitive comparison, so the casing must match
        /// exactly.
        /// </summary>
        public bool IsChristmasSkin() {
            return skinName.Contains("noel");
        }

        public bool IsEasterSkin() {
            return skinName.Contains("easter");
        }
    }

    public class SkinData : DataGroup {
        public SkinDefinition baseData;

        /// <summary>
        /// Persisted unlock flag, stored as child id 0 of this skin's group.
        /// </summary>
        private BoolData mUnlocked;
        private Sprite mSprite;

        public SkinData(int pId, SkinDefinition pBaseData) : base(pId) {
            baseData = pBaseData;
            mUnlocked = addData<BoolData>(new BoolData(0));
        }

        public bool unlocked {
            get {
                return mUnlocked.getValue();
            }
        }

        /// <summary>
        /// True when the owning character's current skin id equals this skin's id.
        /// </summary>
        public bool equipped {
            get {
                CharacterData characterData = GameData.getInstance().getAlliesGroup().getCharacterById(baseData.characterId);
                if (characterData.getCurrentSkinId() == getId()) {
                    return true;
                }

                return false;
            }
        }

        public void Unlock() {
            mUnlocked.setValue(true);
        }

        public void Equip() {
            CharacterData characterData = GameData.getInstance().getAlliesGroup().getCharacterById(baseData.characterId);
            characterData.setCurrentSkin(getId());
        }

        /// <summary>
        /// Caches the sprite it looks up; a skin for character 3 with order 2 asks for "A3_2". A
        /// null result is not cached, so the lookup runs again on the next call.
        /// </summary>
        public Sprite GetSkinIcon() {
            if (mSprite != null) {
                return mSprite;
            }

            string spriteName = string.Format("A{0}_{1}", baseData.characterId, baseData.order);
            return mSprite = SpritesCollection.instance.GetSkinIcon(spriteName);
        }

        /// <summary>
        /// Gem skins cost unlockValue gems, and rank skins can be bought for gemPrice when it is
        /// positive. Any other condition, or a failed payment, returns false without unlocking.
        /// </summary>
        public bool Buy() {
            if (baseData.unlockCondition == SkinsGroup.CONDITION_PAY_GEM) {
                if (GameData.getInstance().getCurrencyGroup().payGem(new BigNumberAlpha(baseData.unlockValue))) {
                    Unlock();
                    return true;
                }
            } else if (baseData.unlockCondition == SkinsGroup.CONDITION_RANK) {
                if (baseData.gemPrice > 0 && GameData.getInstance().getCurrencyGroup().payGem(new BigNumberAlpha(baseData.gemPrice))) {
                    Unlock();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the persisted flag; ClearPaySkins uses this.
        /// </summary>
        internal void Lock() {
            mUnlocked.setValue(false);
        }
    }

    public class SkinsGroup : DataGroup {
        public const int CONDITION_RANK = 1;

        public const int CONDITION_PAY_GEM = 2;
        public const int CONDITION_PAY_MONEY = 3;

        public const int EVENT_HALLOWEEN = 1;
        public const int EVENT_CHRISTMAS = 2;
        public const int EVENT_NEW_YEAR = 3;

        /// <summary>
        /// Children keyed by skinId, used by GetSkin.
        /// </summary>
        private DataGroup mSkinsGroup;
        /// <summary>
        /// Per-character lists in sorted definition order; CheckUnlockedSkins relies on this order.
        /// </summary>
        Dictionary<int, List<SkinData>> mSkinsDict;

        public SkinsGroup(int pId) : base(pId) {
            mSkinsGroup = addData<DataGroup>(new DataGroup(0));
            mSkinsDict = new Dictionary<int, List<SkinData>>();

            string jsonData = ParserUtils.getTextContent("Data/Skins", true);
            List<SkinDefinition> skinsDefList = JsonHelper.getJsonList<SkinDefinition>(jsonData);
            // Sorting before insertion gives every per-character list the CompareTo order.
            skinsDefList.Sort();

            for (int i = 0; i < skinsDefList.Count; i++) {
                SkinData skinData = new SkinData(skinsDefList[i].skinId, skinsDefList[i]);
                mSkinsGroup.addData<SkinData>(skinData);

                if (!mSkinsDict.ContainsKey(skinsDefList[i].characterId)) {
                    mSkinsDict.Add(skinsDefList[i].characterId, new List<SkinData>());
                }

                mSkinsDict[skinsDefList[i].characterId].Add(skinData);
            }
        }

        /// <summary>
        /// Runs after saved data is loaded, so the unlock check sees the stored flags and ranks.
        /// </summary>
        public override void postLoad() {
            base.postLoad();
            CheckUnlockedSkins();
        }

        private void CheckUnlockedSkins() {
            foreach (var skinPack in mSkinsDict) {
                CharacterData characterData = GameData.getInstance().getAlliesGroup().getCharacterById(skinPack.Key);
                int characterRank = characterData.getCurrentRank();
                // Rank is raised to at least 1, so a rank skin that needs 1 unlocks even for a
                // rank-0 character.
                if (characterRank < 1) {
                    characterRank = 1;
                }

                bool hasEquippedSkin = false;
                foreach (SkinData skinData in skinPack.Value) {
                    if (!skinData.unlocked &&
                        skinData.baseData.unlockCondition == CONDITION_RANK &&
                        skinData.baseData.unlockValue <= characterRank) {
                        skinData.Unlock();
                    }

                    if (skinData.equipped) {
                        hasEquippedSkin = true;
                    }
                }

                // Equips the last unlocked skin in sorted order. With rank skins at values 1, 5
                // and 10 and a rank of 6, values 1 and 5 unlock and the value-5 skin is equipped.
                // An unlocked pay-gem skin sorts later and would be chosen instead.
                if (!hasEquippedSkin) {
                    for (int i = skinPack.Value.Count - 1; i >= 0; i--) {
                        SkinData skinData = skinPack.Value[i];
                        if (skinData.unlocked) {
                            skinData.Equip();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller alter the group; an
        /// unknown character gets a new empty list.
        /// </summary>
        public List<SkinData> GetSkins(int pCharacterId) {
            if (mSkinsDict.ContainsKey(pCharacterId)) {
                return mSkinsDict[pCharacterId];
            }
            return new List<SkinData>();
        }

        public SkinData GetSkin(int pSkinId) {
            return mSkinsGroup.getDataById<SkinData>(pSkinId);
        }

        /// <summary>
        /// Event 1 selects gem skins whose name marks them as Christmas skins, and event 0 selects
        /// Easter ones; any other id gives an empty list.
        /// </summary>
        internal List<SkinData> GetSpecialPaySkins(int pEventId) {
            List<SkinData> list = new List<SkinData>();
            foreach (var skinPack in mSkinsDict) {
                foreach (SkinData skinData in skinPack.Value) {
                    if (pEventId == 1) {
                        if (skinData.baseData.IsChristmasSkin() && skinData.baseData.unlockCondition == CONDITION_PAY_GEM) {
                            list.Add(skinData);
                        }
                    } else if (pEventId == 0) {
                        if (skinData.baseData.IsEasterSkin() && skinData.baseData.unlockCondition == CONDITION_PAY_GEM) {
                            list.Add(skinData);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Relocks every skin with a gem or money condition; rank skins stay as they are.
        /// </summary>
        internal void ClearPaySkins() {
            foreach (var skinPack in mSkinsDict) {
                foreach (SkinData skinData in skinPack.Value) {
                    if (skinData.baseData.unlockCondition == CONDITION_PAY_GEM || skinData.baseData.unlockCondition == CONDITION_PAY_MONEY) {
                        skinData.Lock();
                    }
                }
            }
        }
    }
}
