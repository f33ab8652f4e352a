/*
 * Holds ally CharacterData loaded from "Data/Allies" by the parser in the constructor. Each parsed
 * unit passes through insertData, which stores it in the base UnitGroup and also buckets it by
 * card type into mAlliesList. Queries walk either the base group's flat index
 * (getTotalUnit/getUnitByIndex) or the buckets, filtering by unlocked, collectable or rarity, and
 * the random pickers choose uniformly with UnityEngine.Random.Range. getUnlockedCharacters and
 * getCollectableCharacters both refill and return the shared mUnlockedList, so each call
 * overwrites the list an earlier caller may still hold.
 */
using System;
using System.Collections.Generic;

namespace IdleDefense {
  /// <summary>
  /// Maintain a group of Character's Data.
  /// </summary>
  public class AlliesGroup : UnitGroup {
    /// <summary>
    /// Characters grouped by card type; each inner list is created holding one character, so
    /// lCharacters[0] in insertData always exists.
    /// </summary>
    private List<List<CharacterData>> mAlliesList;
    /// <summary>
    /// Scratch list returned by reference from getUnlockedCharacters and getCollectableCharacters
    /// and cleared at the start of each of those calls.
    /// </summary>
    private List<CharacterData> mUnlockedList;

    /// <summary>
    /// Both lists are created before the parser runs because parsing goes through insertData, which
    /// reads mAlliesList.
    /// </summary>
    public AlliesGroup(int pId) : base(pId) {
      mUnlockedList = new List<CharacterData>();
      mAlliesList = new List<List<CharacterData>>();
      CharacterDataParser.parser("Data/Allies", this, true);
    }

    /// <summary>
    /// Counts card-type buckets, not characters.
    /// </summary>
    public int getTotalAlliesType() {
      return mAlliesList.Count;
    }

    /// <summary>
    /// pIndex is a bucket index in [0, getTotalAlliesType()); anything outside that range throws.
    /// </summary>
    public List<CharacterData> getListByIndex(int pIndex) {
      return mAlliesList[pIndex];
    }

    /// <summary>
    /// Builds a fresh list in the base group's flat order, so callers may change it without
    /// affecting the group.
    /// </summary>
    public List<CharacterData> getAllCharacters() {
      List<CharacterData> lResult = new List<CharacterData>();
      //all
      for (int i = 0; i < getTotalUnit(); i++) {
        lResult.Add(getUnitByIndex(i));
      }
      return lResult;
    }

    /// <summary>
    /// Returns the shared mUnlockedList, not a copy.
    /// </summary>
    public List<CharacterData> getUnlockedCharacters() {
      mUnlockedList.Clear();
      //unlocked
      for (int i = 0; i < getTotalUnit(); i++) {
        CharacterData lData = getUnitByIndex(i);
        if (lData.isUnlocked()) {
          mUnlockedList.Add(lData);
        }
      }
      return mUnlockedList;
    }

    /// <summary>
    /// Reuses mUnlockedList, so it replaces the contents of any list a caller got from
    /// getUnlockedCharacters.
    /// </summary>
    public List<CharacterData> getCollectableCharacters() {
      mUnlockedList.Clear();
      //collectable
      for (int i = 0; i < getTotalUnit(); i++) {
        CharacterData lData = getUnitByIndex(i);
        if (lData.isCollectable()) {
          mUnlockedList.Add(lData);
        }
      }
      return mUnlockedList;
    }

    /// <summary>
    /// Scans bucket by bucket and returns the first character with that id, or null when none has
    /// it.
    /// </summary>
    public CharacterData getCharacterById(int id) {
      for ( int i = 0; i < mAlliesList.Count; i++ ) {
        List<CharacterData> lList = mAlliesList[i];
        for ( int j = 0; j < lList.Count; j++ ) {
          if ( id == lList[j].getId() ) {
            return lList[j];
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Only collectable characters qualify; pRarity -1 matches every rarity.
    /// </summary>
    private List<CharacterData> getCharactersByRarity(int pRarity) {
      List<CharacterData> lResult = new List<CharacterData>();
      for ( int i = 0; i < mAlliesList.Count; i++ ) {
        List<CharacterData> lArray = mAlliesList[i];
        for ( int j = lArray.Count, k = 0; k < j; k++ ) {
          CharacterData lData = lArray[k];
          if ( !lData.isCollectable() ) {
            continue;
          }
          if ( pRarity == -1 || pRarity == lData.getRarity() ) {
            lResult.Add(lData);
          }
        }
      }
      return lResult;
    }

    /// <summary>
    /// Returns null when nothing matches; with 4 candidates the int overload Range(0, 4) yields an
    /// index from 0 to 3.
    /// </summary>
    public CharacterData getRandomCharacter(int pRarity) {
      List<CharacterData> lArray = getCharactersByRarity(pRarity);
      if (lArray.Count > 0) {
        return lArray[UnityEngine.Random.Range(0, lArray.Count)];
      }
      return null;
    }

    /// <summary>
    /// Candidates must be collectable and still locked; returns null when none match.
    /// </summary>
    public CharacterData getRandomLockCharacter(int pRarity = -1) {
      List<CharacterData> lArray = new List<CharacterData>();
      for ( int i = 0; i < mAlliesList.Count; i++ ) {
        List<CharacterData> lData = mAlliesList[i];
        for ( int j = lData.Count, k = 0; k < j; k++ ) {
          CharacterData lCharacter = lData[k];
          if ( lCharacter.isUnlocked() || !lCharacter.isCollectable() ) {
            continue;
          }
          if ( pRarity == -1 || pRarity == lCharacter.getRarity() ) {
            lArray.Add(lCharacter);
          }
        }
      }
      if ( lArray.Count > 0 ) {
        return lArray[UnityEngine.Random.Range(0, lArray.Count)];
      }
      return null;
    }

    /// <summary>
    /// Picks only among characters that are not collectable.
    /// </summary>
    public CharacterData getRandomInactiveCharacter(int pRarity = -1) {
      List<CharacterData> lArray = new List<CharacterData>();
      for ( int i = 0; i < mAlliesList.Count; i++ ) {
        List<CharacterData> lData = mAlliesList[i];
        for ( int j = lData.Count, k = 0; k < j; k++ ) {
          CharacterData lCharacter = lData[k];
          if ( lCharacter.isCollectable() ) {
            continue;
          }
          if ( pRarity == -1 || pRarity == lCharacter.getRarity() ) {
            lArray.Add(lCharacter);
          }
        }
      }
      if ( lArray.Count > 0 ) {
        return lArray[UnityEngine.Random.Range(0, lArray.Count)];
      }
      return null;
    }

    /// <summary>
    /// The Remove calls act on the shared mUnlockedList, so the excluded characters are also gone
    /// from it afterwards; returns null when every collectable character is excluded.
    /// </summary>
    public CharacterData getRandomCharacter(List<CharacterData> execpts) {
      List<CharacterData> lCollectableChars = getCollectableCharacters();
      for ( int i = execpts.Count, j = 0; j < i; j++ ) {
        lCollectableChars.Remove(execpts[j]);
      }
      if ( lCollectableChars.Count > 0 ) {
        return lCollectableChars[UnityEngine.Random.Range(0, lCollectableChars.Count)];
      }
      return null;
    }

    /// <summary>
    /// Negative slot values are skipped as empty; the result follows bucket order, not slot order.
    /// </summary>
    internal List<CharacterData> getTeamMembers() {
      GamePlayGroup lGameplay = GameData.getInstance().getGamePlayGroup();
      List<int> lEquippedAllies = new List<int>();
      for ( int i = 0; i < lGameplay.getEquippedAllies().getTotalValues(); i++ ) {
        if ( lGameplay.getEquippedAllies().getValueAt(i) >= 0 ) {
          lEquippedAllies.Add(lGameplay.getEquippedAllies().getValueAt(i));
        }
      }
      List<CharacterData> lResult = new List<CharacterData>();
      for ( int i = 0; i < mAlliesList.Count; i++ ) {
        List<CharacterData> lList = mAlliesList[i];
        for ( int j = 0; j < lList.Count; j++ ) {
          if ( lEquippedAllies.Contains(lList[j].getId()) ) {
            lResult.Add(lList[j]);
          }
        }
      }
      return lResult;
    }

    /// <summary>
    /// Sums equipped items over collectable characters only.
    /// </summary>
    public int countTotalItem() {
      int lCount = 0;
      List<CharacterData> lListChildren = getCollectableCharacters();
      for ( int i = lListChildren.Count, j = 0; j < i; j++ ) {
        lCount += lListChildren[j].getTotalEquippedItems();
      }
      return lCount;
    }

    public void collectableAll() {
      List<CharacterData> lAllies = getAllCharacters();
      for ( int i = lAllies.Count, j = 0; j < i; j++ ) {
        CharacterData lChild = lAllies[j];
        lChild.setCollectable(true);
      }
    }

    public void unlockAll() {
      List<CharacterData> lAllies = getAllCharacters();
      for ( int i = lAllies.Count, j = 0; j < i; j++ ) {
        CharacterData lChild = lAllies[j];
        lChild.unlock();
      }
    }

    /// <summary>
    /// Unlike unlockAll and collectableAll, this one persists the change by calling save().
    /// </summary>
    public void lockAll() {
      List<CharacterData> lAllies = getAllCharacters();
      for ( int i = lAllies.Count, j = 0; j < i; j++ ) {
        CharacterData lChild = lAllies[j];
        lChild.lockCharacter();
      }
      save();
    }

    /// <summary>
    /// Starts from 0, so the result is 0 when no character is unlocked; getHighestLevel works the
    /// same way.
    /// </summary>
    public int getHighestRank() {
      int lHighestRank = 0;
      List<CharacterData> lChildren = getUnlockedCharacters();
      for ( int i = lChildren.Count, j = 0; j < i; j++ ) {
        CharacterData lChild = lChildren[j];
        if ( lChild.getCurrentRank() > lHighestRank ) {
          lHighestRank = lChild.getCurrentRank();
        }
      }
      return lHighestRank;
    }

    public int getHighestLevel() {
      int lHighestLevel = 0;
      List<CharacterData> lChildren = getUnlockedCharacters();
      for ( int i = lChildren.Count, j = 0; j < i; j++ ) {
        CharacterData lChild = lChildren[j];
        if ( lChild.getLevel() > lHighestLevel ) {
          lHighestLevel = lChild.getLevel();
        }
      }
      return lHighestLevel;
    }

    public int countUnlocked() {
      return getUnlockedCharacters().Count;
    }

    /// <summary>
    /// Rarity must match exactly, while rank only has to reach minRank.
    /// </summary>
    public int countCharactersHigherRank(int rarity, int minRank) {
      int lCount = 0;
      List<CharacterData> lChildren = getUnlockedCharacters();
      for ( int i = lChildren.Count, j = 0; j < i; j++ ) {
        CharacterData lChild = lChildren[j];
        if ( lChild.getRarity() == rarity && lChild.getCurrentRank() >= minRank ) {
          lCount++;
        }
      }
      return lCount;
    }

    /// <summary>
    /// The base group stores the item first. The character is then added to the first bucket whose
    /// first element has the same card type, or to a new bucket otherwise. Items are assumed to be
    /// CharacterData.
    /// </summary>
    public override T insertData<T>(int pIndex, T pData) {
      T result = base.insertData(pIndex, pData);
      bool lIsHad = false;
      CharacterData charData = result as CharacterData;

      for ( int i = 0; i < mAlliesList.Count; i++ ) {
        List<CharacterData> lCharacters = mAlliesList[i];
        if ( lCharacters[0].getCardType() == charData.getCardType() ) {
          lCharacters.Add(charData);
          lIsHad = true;
          break;
        }
      }

      if ( !lIsHad ) {
        List<CharacterData> lList = new List<CharacterData>();
        lList.Add(charData);
        mAlliesList.Add(lList);
      }
      return result;
    }
  }
}
