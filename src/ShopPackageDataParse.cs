/*
 * Package definition adding the type copied by create, and the PackageBenefit entries whose
 * rewardId of -1 checkRewards fills in.
 */
using System;
using UnityEngine;
namespace IdleDefense
{
  [Serializable]
  public class ShopPackageDataParse : ShopItemDataParse
  {
    public int type;

    public ShopPackageDataParse() : base() 
    {
      
    }
  }

  [Serializable]
  public class PackageBenefit
  {
    public int id;
    public int packId;
    public int rewardType;
    public float rewardAmount;
    public int rewardId;
    public float bonusAmount;
  }
}
