/*
 * Describes one artifact bonus type. BonusData.init takes the start, step and limit values, and
 * this class adds display data: image, name text, rarity, visibility and a primary flag. Instances
 * are built through create.
 */
using UnityEngine;
using ralderix;
namespace IdleDefense {
  public class ArtifactBonus : BonusData {
    public const int ID_BASE_DAMAGE = BuffData.ID_BASE_DAMAGE;
    public const int ID_BASE_DENFENCE = BuffData.ID_BASE_DENFENCE;
    private int mIconIndex = -1;

    private string mInfo;
    private bool mPrimary;
    private int mImageId;
    private int mNameTextId;
    private bool mVisible;
    private int mRarity;
    private int mSymbolIndex = -1;

    internal string getInfo() {
      // Turns an empty description into null.
      return !string.IsNullOrEmpty(mInfo) ? mInfo : null;
    }

    internal Sprite getSymbol() {
      // The first call resolves the sprite through Utils and caches its index; later calls read
      // SpritesCollection.instance.artifactIcons at that index.
      if (mSymbolIndex == -1) {
        Sprite lIcon = Utils.getArtifactIcon(mImageId, true);
        mSymbolIndex = Utils.getArtifactIconIndex(lIcon);
        return lIcon;
      } else {
        return SpritesCollection.instance.artifactIcons[mSymbolIndex];
      }
    }

    public bool isPrimary() {
      return mPrimary;
    }

    public int getImageId() {
      return mImageId;
    }

    public string getName() {
      return Lang.get(mNameTextId);
    }

    public bool isVisible() {
      return mVisible;
    }

    public int getRarity() {
      return mRarity;
    }

    /// <summary>
    /// init runs first, and the display fields are then set directly on the new instance.
    /// </summary>
    public static ArtifactBonus create(int pId, int pImageID, int pStart, float pStep, int pValuePerStep, int pMaximum, bool pPrimary, int pTextID, int pNameTextID, bool pVisible, int pRarity) {
      ArtifactBonus lResult = new ArtifactBonus();
      lResult.init(pId, pStart, pStep, pValuePerStep, pMaximum, pTextID);
      lResult.mPrimary = pPrimary;
      lResult.mImageId = pImageID;
      lResult.mNameTextId = pNameTextID;
      lResult.mVisible = pVisible;
      lResult.mRarity = pRarity;
      return lResult;
    }
  }
}
