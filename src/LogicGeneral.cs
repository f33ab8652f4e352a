/*
 * Game-rule math and reward handling for an idle defense game, written as static methods that read
 * and write the shared GameData singleton. Combat estimates from calcEnemiesPower, calcAlliesPower
 * and calcAlliesDps feed the offline simulations in calcOfflineGold and calcStartGameInfo, and
 * those in turn price gold rewards in collectRewards. Rewards work in two steps: createRewardSet,
 * or collectRewards with useLater, turn random picks into concrete ids and amount strings, and the
 * RewardWillShow overload of collectRewards grants from those stored values without rolling again.
 * Artifact helpers price, roll and spread rune power, and formatUnit and toNumber convert between
 * digit strings and suffixed short forms.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using ralderix;

namespace IdleDefense {
  /// <summary>
  /// Every method here is static, and most reach game state through GameData.getInstance(), so that
  /// singleton must be ready before any of them runs.
  /// </summary>
  public class LogicGeneral {
    // Opened-chest tracking counts one chest per opening.
    public enum ChestBuyType { CHALLENGE = 1 }

    #region raw functions

    /// <summary>
    /// Returns the radii of an ellipse whose vertical radius is half the horizontal one, e.g. range
    /// 4 gives (4, 2).
    /// </summary>
    public static Vector2 getEllipseRange(float pRange) {
      return new Vector2(pRange, pRange * 0.5f);
    }

    #region Predicting -----
    /// <summary>
    /// Fallback flight time used when no positive intercept time exists. Both bounds are ints, so
    /// the integer overload of Random.Range runs and the result is a whole number from 1 to 4,
    /// never 5.
    /// </summary>
    private static float PredictiveAimWildGuessAtImpactTime() {
      return UnityEngine.Random.Range(1, 5);
    }

    /// <summary>
    /// Solves for the launch velocity that meets a target moving at constant velocity, and returns
    /// whether a real intercept was found; pTime receives the flight time used. A positive
    /// pPersonalScale replaces the 0.95 factor that shrinks both roots. Worked case: speed 10, a
    /// still target 20 away gives D = 100, E = 0, F = -400, roots of ±1.9 after scaling, t = 1.9,
    /// and a velocity of 20 / 1.9 ≈ 10.5 toward the target, a bit above projectileSpeed because of
    /// the scaling.
    /// </summary>
    public static bool predictiveAim(Vector3 muzzlePosition, float projectileSpeed, Vector3 targetPosition, Vector3 targetVelocity, float gravity, out Vector3 projectileVelocity, out float pTime, float pPersonalScale = -1) {
      // Coincident points would make the distance zero and divide by zero later, so a random
      // direction at full speed is returned with zero time and reported as a solution.
      if (muzzlePosition == targetPosition) {
        projectileVelocity = projectileSpeed * (UnityEngine.Random.rotation * Vector3.forward);
        pTime = 0;
        return true;
      }
      // Components of the quadratic equation
      float A = projectileSpeed * projectileSpeed;
      // B is the target's squared speed; below it is compared with A, the squared projectile
      // speed.
      float B = targetVelocity.sqrMagnitude;
      float speedTarget = Mathf.Sqrt(B);

      // muzzleToTarget actually points from the target back to the muzzle (muzzle minus target);
      // the velocity formula further down subtracts it, which turns it round again.
      Vector3 muzzleToTarget = muzzlePosition - targetPosition;
      float C = muzzleToTarget.sqrMagnitude;
      float distance = Mathf.Sqrt(C);

      // Direction angular quantities
      Vector3 normalMuzzleToTarget = muzzleToTarget;
      normalMuzzleToTarget.Normalize();
      Vector3 normalTargetVelocity = targetVelocity;
      // Normalize turns a near-zero vector into zero, so for a still target cosTheta becomes 0 and
      // E drops out of the quadratic.
      normalTargetVelocity.Normalize();
      // cosTheta is the cosine between the target's heading and the direction from target to
      // muzzle; a positive value means the target is moving toward the muzzle.
      float cosTheta = Vector3.Dot(normalMuzzleToTarget, normalTargetVelocity);

      bool hasSolution = true;
      float t;

      // Equal speeds make the squared term vanish, so the linear case is solved directly, and the
      // target can only be caught when it approaches (cosTheta > 0).
      if (Mathf.Approximately(A, B)) {
        if (cosTheta > 0f) {
          // Example: distance 10, target speed 5 and cosTheta 1 give t = 0.5 * 10 / 5 = 1.
          t = 0.5f * distance / (speedTarget * cosTheta);
        } else {
          hasSolution = false;
          t = PredictiveAimWildGuessAtImpactTime();
        }
      } else {
        // Enumerate the other quadratic components
        float D = A - B;
        // With D = A - B, E and F = -C, the equation solved is D*t^2 + E*t + F = 0 for the impact
        // time t.
        float E = 2f * distance * speedTarget * cosTheta;
        float F = -C;

        // A solution for t should exist in all cases we're addressing.
        float discriminant = E * E - 4f * D * F;

        // A negative discriminant means no real impact time, so a random guess is used and the
        // result is flagged false.
        if (discriminant < 0) {
          hasSolution = false;
          t = PredictiveAimWildGuessAtImpactTime();
        } else {
          // There are two solutions to the resultant quadratic. We need the smaller, positive if any. 
          // see https://developer.valvesoftware.com/wiki/Projectile_Prediction
          float fudge = pPersonalScale > 0 ? pPersonalScale : 0.95f;
          float sqrtDiscriminant = Mathf.Sqrt(discriminant);
          float t1 = fudge * (-E + sqrtDiscriminant) / (2f * D);
          float t2 = fudge * (-E - sqrtDiscriminant) / (2f * D);
          // The smaller root is preferred; if it is not positive the larger one is tried, and if
          // both are non-positive the guessed time is used instead.
          t = Mathf.Min(t1, t2);
          if (t < Mathf.Epsilon) {
            t = Mathf.Max(t1, t2);
          }

          if (t < Mathf.Epsilon) {
            hasSolution = false;
            t = PredictiveAimWildGuessAtImpactTime();
          }
        }
      }

      // The required velocity is the target velocity plus the displacement to the target divided
      // by flight time; since muzzleToTarget is muzzle minus target, negating it gives target
      // minus muzzle.
      projectileVelocity = targetVelocity + -muzzleToTarget / t;

      // This is intended to be a 'firing solution', so normalize
      if (!hasSolution) {
        // Without a real solution the direction from the guessed time is kept but rescaled to
        // exactly projectileSpeed; this happens before the gravity term is added.
        projectileVelocity = projectileSpeed * projectileVelocity.normalized;
      }

      // If (for example) you're shooting people, then they don't care if you account for gravity.
      // No need to add compare/add per-frame as an object's gravity will not change.
      if (!Mathf.Approximately(gravity, 0)) {
        // '-' because gravity is usually defined as a positive value.
        Vector3 gravityComponentAccel = gravity * Vector3.down;

        // v^tilde = v + 1/2 * a * t
        Vector3 projectileVelocityOffsetBackToTurret = 0.5f * gravityComponentAccel * t;

        // Cap the arc height boosting. 
        float maxLaunchSpeed = 1000.5f * projectileSpeed;
        // The upward correction is half of gravity times flight time, clamped so its magnitude
        // never exceeds 1000.5 times projectileSpeed.
        if (projectileVelocityOffsetBackToTurret.magnitude > maxLaunchSpeed) {
          projectileVelocityOffsetBackToTurret = maxLaunchSpeed * projectileVelocityOffsetBackToTurret.normalized;
        }

        // Subtracting a downward vector adds lift, so the shot arcs up and falls back onto the
        // predicted point. Example: gravity 9.8 and t = 2 give a 9.8 upward boost.
        projectileVelocity = projectileVelocity - projectileVelocityOffsetBackToTurret;
      }

      // pTime is the time the velocity was built from, including a guessed one when the return
      // value is false.
      pTime = t;

      return hasSolution;
    }
    #endregion

    /// <summary>
    /// Create a set of reward after from chest
    /// this result then pass on Chest UI gen to preview to client
    /// </summary>
    /// <param name="pChestType">refer to database flag</param>
    /// <returns></returns>
    public static List<RewardOfChest> createRewardSet(int pChestType) {
      // Each ChestRewardData row is rolled chance times; every roll picks one slot by weight from
      // the row's parallel arrays (types, ratios, min and max amounts, ids) and adds at most one
      // entry, so a row with chance 3 yields up to three rewards.
      List<RewardOfChest> items = new List<RewardOfChest>();
      RewardGroup rewardGroup = GameData.getInstance().rewardGroup;
      List<ChestRewardData> rewardDatas = rewardGroup.getRewardOfChest(pChestType);
      foreach (ChestRewardData rD in rewardDatas) {
        int chance = rD.chance;
        int[] rewardTypes = rD.rewardTypes;
        int[] rewardRatios = rD.ratios;
        int[] rewardAmountMins = rD.rewardAmountMin;
        int[] rewardAmountMaxs = rD.rewardAmountMax;
        int[] rewardids = rD.rewardId;
        for (int i = 0; i < chance; i++) {
          // These first-slot values are placeholders that the weighted pick below always
          // overwrites.
          int rewardType = rewardTypes[0];
          int rewardAmountMin = rewardAmountMins[0];
          int rewardAmountMax = rewardAmountMaxs[0];
          int rewardId = rewardids[0];
          float totalRatio = 0;
          // The weight total depends only on the row, so every roll of the same row gets the same
          // total even though it is summed again each time.
          for (int k = 0; k < rewardRatios.Length; k++) {
            totalRatio += rewardRatios[k];
          }
          int indexOfType = -1;
          // Weighted pick: with ratios 70, 20, 10 the total is 100; a roll of 75 passes slot 0
          // (running sum 70) and stops at slot 1 (running sum 90), so slot 1 wins about 20 percent
          // of the time.
          float randomIndex = UnityEngine.Random.Range(0, totalRatio);
          float starFrom = 0;
          for (int j = 0; j < rewardRatios.Length; j++) {
            starFrom += rewardRatios[j];
            if (starFrom > randomIndex) {
              indexOfType = j;
              break;
            }
          }
          rewardType = rewardTypes[indexOfType];
          rewardAmountMin = rewardAmountMins[indexOfType];
          rewardAmountMax = rewardAmountMaxs[indexOfType];
          rewardId = rewardids[indexOfType];
          // Int Random.Range leaves out its upper bound, so adding 1 makes the maximum amount
          // reachable: min 2 and max 5 yield 2 to 5.
          int rewardAmount = UnityEngine.Random.Range(rewardAmountMin, rewardAmountMax + 1);
          switch (rewardType) {
            case REWARD_TYPE.CHARACTER_NORMAL:
            case REWARD_TYPE.CHARACTER_RARE:
            case REWARD_TYPE.CHARACTER_EPIC:
              // An id of -1 leaves the character open, so one is drawn from the collectable
              // characters of the matching rarity.
              if (rewardId == -1) {
                int rarity = -1;
                if (rewardType == REWARD_TYPE.CHARACTER_NORMAL) {
                  rarity = CHARACTER_RARITY.NORMAL;
                } else if (rewardType == REWARD_TYPE.CHARACTER_RARE) {
                  rarity = CHARACTER_RARITY.RARE;
                } else if (rewardType == REWARD_TYPE.CHARACTER_EPIC) {
                  rarity = CHARACTER_RARITY.EPIC;
                }

                CharacterData chardata = LogicGeneral.getRandomCharacter(true, true, rarity, LOCKED_CHECK_STATUS.ALLOW_COLLECT);
                // If no character of that rarity is found, the rarity number is lowered one step
                // at a time and the draw repeated, down to rarity 0; if every draw fails, this
                // roll adds nothing.
                while (chardata == null && rarity > 0)//just need to lowe redus clal rarity lesss than current charatcer ratiry
                {
                  Debug.LogError("Reroll with lower rarity!" + rarity);
                  rarity--;
                  chardata = LogicGeneral.getRandomCharacter(true, true, rarity, LOCKED_CHECK_STATUS.ALLOW_COLLECT);
                }
                if (chardata != null)
                  items.Add(new RewardOfChest { chestType = pChestType, rewardAmount = rewardAmount, rewardId = chardata.getId(), rewardType = rewardType });
              } else {
                items.Add(new RewardOfChest { chestType = pChestType, rewardType = rewardType, rewardAmount = rewardAmount, rewardId = rewardId });
              }
              break;
            case REWARD_TYPE.POWER_UP:
              if (rewardId == -1) {
                // A random power-up replaces the open id, and its id is the one stored in the
                // entry.
                PowerUpGroup powerUpGroup = GameData.getInstance().getPowerUpGroup();

                PowerUpData powerUpData = powerUpGroup.getRandomPowerUp();
                items.Add(new RewardOfChest { chestType = pChestType, rewardType = rewardType, rewardAmount = rewardAmount, rewardId = powerUpData.getId() });
              } else {
                items.Add(new RewardOfChest { chestType = pChestType, rewardType = rewardType, rewardAmount = rewardAmount, rewardId = rewardId });
              }
              break;
            // Currencies keep the table id as it is; only the rolled amount matters for them here.
            case REWARD_TYPE.GEM:
            case REWARD_TYPE.GOLD:
            case REWARD_TYPE.CRYSTAL:
              items.Add(new RewardOfChest { chestType = pChestType, rewardType = rewardType, rewardAmount = rewardAmount, rewardId = rewardId });
              break;
            case REWARD_TYPE.ITEM:
              if (rewardId == -1) {
                // getRandomItem(-1) returns a random item of one random character picked with the
                // default hero status.
                ItemAtt item = LogicGeneral.getRandomItem(-1);
                items.Add(new RewardOfChest { chestType = pChestType, rewardType = rewardType, rewardAmount = rewardAmount, rewardId = item.id });
              } else {
                items.Add(new RewardOfChest { chestType = pChestType, rewardType = rewardType, rewardAmount = rewardAmount, rewardId = rewardId });
              }
              break;
          }
        }
      }

      return items;
    }

    /// <summary>
    /// Cost grows geometrically with pCostCoeffience read as a percentage: base * coeff^(level-1) /
    /// 100^(level-1), multiplied by pMilestoneCostModifier when the next level is a milestone.
    /// Example: level 3, base 100, coeff 110, 10 levels per milestone: 4 % 10 is not 0, so the cost
    /// is 100 * 110^2 / 100^2 = 121; at level 9 the next level, 10, is a milestone and the modifier
    /// multiplies in.
    /// </summary>
    public static BigNumberAlpha calcCostToUpgrade(int pLevel, BigNumberAlpha pBaseCost, int pCostCoeffience, int pLevelPerMilestone, int pMilestoneCostModifier) {
      BigNumberAlpha milestoneBonus = BigNumberAlpha.Create(((pLevel + 1) % pLevelPerMilestone) == 0 ? pMilestoneCostModifier : 1);
      BigNumberAlpha siloCoeffiencePow = BigNumberAlpha.Create(pCostCoeffience).Pow(pLevel - 1);
      BigNumberAlpha nextCost = (pBaseCost * milestoneBonus * siloCoeffiencePow) / (BigNumberAlpha.OneHundred.Pow(pLevel - 1));
      return nextCost;
    }

    /// <summary>
    /// Scales a base stat by level with percentage growth of 150 for heroes and 130 for others, a
    /// milestone bonus and a rank bonus of 1.5^(rank-1). Example: a hero at level 3 with base 10,
    /// rank 1 and milestone bonus 1 gets 10 * 150^2 / 100^2 = 22.5; at rank 3 that value is
    /// multiplied by 2.25.
    /// </summary>
    public static BigNumberAlpha calcProgressValue(CharacterData pCharacterData, int pLevel, BigNumberAlpha pBaseValue) {
      float rankBonus = 1;
      int currentRank = pCharacterData.getCurrentRank();
      if (currentRank > 1) {
        rankBonus = MathUtils.pow(1.5f, currentRank - 1);
      }
      float goldAndDmgMileStone = pCharacterData.getMileStoneBonus();
      int levelPerMilestone = pCharacterData.getStepPerMilestone();
      // A milestone bonus of exactly 1 skips the power. Heroes raise it to one power per
      // getStepPerMilestone levels with integer division (level 25, step 10 gives exponent 2);
      // other characters use calcWorldStep of (level - 1) * 10, so level 21 maps to wave 200,
      // stage 20, exponent 0, while level 22 maps to stage 21 and exponent 1.
      BigNumberAlpha mileStoneValue = goldAndDmgMileStone != 1 ? BigNumberAlpha.Create(goldAndDmgMileStone).Pow((pCharacterData.isHero()) ? pLevel / levelPerMilestone : calcWorldStep((pLevel - 1) * 10)) : BigNumberAlpha.One;
      BigNumberAlpha result = BigNumberAlpha.One;
      BigNumberAlpha siloCoeffienceVal = BigNumberAlpha.Create(pCharacterData.isHero() ? 150 : 130);
      result = (pBaseValue * siloCoeffienceVal.Pow(pLevel - 1) * mileStoneValue) / (BigNumberAlpha.OneHundred.Pow(pLevel - 1));
      if (rankBonus != 1)
        result *= rankBonus;
      return result;
    }

    /// <summary>
    /// True once the current wave is at or past pMinWave.
    /// </summary>
    public static bool checkReachWave(int pMinWave) {
      int currentWave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
      return currentWave >= pMinWave;
    }

    /// <summary>
    /// Checks only the list from getCollectableCharacters; calRouletteReward uses it to reject
    /// prizes tied to a rarity the player has no such character of.
    /// </summary>
    public static bool hasHero(int pRarity) {
      var ag = GameData.getInstance().getAlliesGroup();
      var ch = ag.getCollectableCharacters();
      foreach (var c in ch) {
        if (c.getRarity() == pRarity) return true;
      }
      return false;
    }

    public static bool checkDailyGiftCondition() {
      // Daily gifts open once the highest stage reached is 20 or more.
      return GameData.getInstance().getGamePlayGroup().highestStage >= 20;
    }

    /// <summary>
    /// Ten waves make a stage: waves 1-10 are stage 1 and 11-20 stage 2. Integer division truncates
    /// toward zero, so wave 0 also gives stage 1, and the clamp keeps more negative waves at stage
    /// 1 too.
    /// </summary>
    public static int calcStage(int pWave) {
      int stage = (pWave - 1) / 10;
      if (stage < 0) stage = 0;
      return stage + 1;
    }

    /// <summary>
    /// Rune points are earned only past stage 20; at stage 20 or below the result is 0. Example: a
    /// reset at wave 400 is stage 40, durationRatio (40 - 20) / 20 = 1, exponent 1.45, so 500 *
    /// 1^1.45 = 500 before the bonus; stage 60 gives 500 * 2^1.45 ≈ 1366.
    /// </summary>
    public static float calcRunePoint(int pResetWave, float pBonusPercentage) {
      var stage = calcStage(pResetWave);
      if (stage > 20) {
        var durationRatio = (stage - 20) * 1f / 20;
        if (durationRatio > 0) {
          // caluldate the power for using
          var powerVar = Mathf.Max(1.45f, Mathf.Min(1.75f, 1.45f * durationRatio / 20));
          var runePt = 500 * MathUtils.pow(durationRatio, powerVar);
          // The bonus percentage is applied as an increase, e.g. 10 turns 500 into 550.
          return calcBonusValue(runePt, pBonusPercentage, true);
        }
      }

      return 0;
    }

    /// <summary>
    /// Rolls the rune power of a new or rerolled artifact. A fresh one (power 0 or less) gets 75 to
    /// 100 when its cost is at most 100, otherwise between half the cost and the cost; an existing
    /// one rolls between 1.5 times its power and its power plus its square root, e.g. power 2 gives
    /// 3 to about 3.41.
    /// </summary>
    public static float calcArtifactRunePower(float pCurrentPower, float pCostBuyOrUpgrade) {
      if (pCurrentPower <= 0) {
        if (pCostBuyOrUpgrade <= 100) {
          return MathUtils.random(75, 100);
        } else {
          return MathUtils.random(pCostBuyOrUpgrade * 0.5f, pCostBuyOrUpgrade);
        }
      } else {
        return MathUtils.random(1.5f * pCurrentPower, pCurrentPower + MathUtils.pow(pCurrentPower, 0.5f));
      }
    }

    /// <summary>
    /// Shared ceiling for unlock costs, also the fallback for upgrade costs that come out
    /// non-positive.
    /// </summary>
    public static float getMaxArtifactUnlockCost() {
      return 50000f;
    }

    /// <summary>
    /// The unlock cost is 100 * 1.5^n for pTotalArtifact = n, e.g. 3 gives 337.5; from n = 16
    /// (about 65,700) the 50000 ceiling applies, and the &lt;= 0 test also catches a non-positive
    /// result.
    /// </summary>
    public static float calcArtifactUnlockCost(float pTotalArtifact) {
      var calc = 100 * MathUtils.pow(1.5f, pTotalArtifact);
      if (calc <= 0 || calc > getMaxArtifactUnlockCost()) {
        calc = getMaxArtifactUnlockCost();
      }
      return calc;
    }

    /// <summary>
    /// Myth artifacts at level 1 or below cost 50000 * 2^index, with the index taken from the
    /// group's myth ordering (index 2 gives 200000); higher levels cost base + perLevel * (level -
    /// 1) * (1 + level / 5) with integer division, so level 6 with base 1000 and perLevel 200 costs
    /// 1000 + 200 * 5 * 2 = 3000. Other artifacts are priced from their base power.
    /// </summary>
    public static float calcArtifactUpgradeCost(ArtifactData pArtifact) {
      var result = 0f;
      if (pArtifact.isMyth()) {
        var currentMythLevel = pArtifact.getLevel();
        if (currentMythLevel <= 1) {
          result = 50000 * MathUtils.pow(2, pArtifact.getArtifactGroup().getMythArtifactIndex(pArtifact));
        } else {
          var mythData = pArtifact.getInfoData() as MythArtifactData;
          var baseCost = mythData.baseCost;
          var costPerLevel = mythData.costPerLevel;
          result = baseCost + costPerLevel * (currentMythLevel - 1) * (1 + (int)(currentMythLevel / 5));
        }
      } else {
        result = calcArtifactUpgradeCost(pArtifact.getBasePower(), 1.4f, 7500);
        if (result <= 0) {
          // When the stored base power gives a non-positive cost, a power rolled as for a fresh
          // artifact with cost 50000 (25000 to 50000) is priced instead.
          result = calcArtifactUpgradeCost(calcArtifactRunePower(0, getMaxArtifactUnlockCost()), 1.40f, 7500);
        }
      }

      if (result <= 0) {
        result = getMaxArtifactUnlockCost();
      }

      return result;
    }

    /// <summary>
    /// Half the rune power up to pEm; above it that half is also multiplied by pCoeff once per pEm
    /// of excess. With 1.4 and 7500, power 3000 costs 1500 and power 15000 costs 15000 * 1.4 * 0.5
    /// = 10500.
    /// </summary>
    private static float calcArtifactUpgradeCost(float pRunePower, float pCoeff, int pEm) {
      if (pRunePower > pEm) {
        return pRunePower * MathUtils.pow(pCoeff, (pRunePower - pEm) / pEm) * 0.5f;
      } else {
        return pRunePower * 0.5f;
      }
    }

    /// <summary>
    /// Builds a new artifact rather than changing the old one: the reroll count goes up by one and
    /// the base power is rolled from the old power and upgrade cost. Normal artifacts then get
    /// fresh bonuses from calcArtifactBonus; myth artifacts keep their myth id and only have their
    /// level set.
    /// </summary>
    public static ArtifactData calcRerollArtifact(ArtifactData pFromArtifact, ArtifactGroup pArtifactGroup, bool pFirstTimeReRoll) {
      var newArtifact = new ArtifactData(0, pArtifactGroup);
      newArtifact.setRerollTimes(pFromArtifact.getRerollTimes() + 1);
      newArtifact.setBasePower(calcArtifactRunePower(pFromArtifact.getBasePower(), pFromArtifact.getUpgradeCost()));

      if (!pFromArtifact.isMyth()) {
        calcArtifactBonus(newArtifact, pArtifactGroup, pFirstTimeReRoll);
      } else {
        //mythic artifact no need to rebonus
        if (newArtifact.getRerollTimes() > 1) {
          // From the second reroll on the myth level equals the reroll count, so repeated rerolls
          // act as repeated level-ups.
          newArtifact.setMythLevel(pFromArtifact.getMythId(), newArtifact.getRerollTimes()); //lvl up here only work in another func which call reroll for set to upgrade multiple level
        }

        // A count of 0 only comes from a source artifact whose count was -1; that case gets myth
        // level -1.
        if (newArtifact.getRerollTimes() == 0) {
          newArtifact.setMythLevel(pFromArtifact.getMythId(), -1);
        }
      }

      return newArtifact;
    }
    /// <summary>
    /// Picks which bonuses the artifact raises, spreads its base power over them, then records on
    /// the artifact how much each bonus's allocation grew. The bonus objects belong to the group
    /// and carry running allocations, which is why the group's bonus info is refreshed before
    /// picking and again after saving.
    /// </summary>
    public static void calcArtifactBonus(ArtifactData pArtifact, ArtifactGroup pArtifactGroup, bool pFirstTimeReroll) {
      pArtifact.resetAllAtt();
      pArtifactGroup.updateBonusInfo();
      var bonusInfoselected = new List<ArtifactBonus>();
      var bonusInfoList = pArtifactGroup.getBonusInfoList();
      var bonusArtifactCount = 0;
      // Share of base power per selected bonus, indexed by bonusArtifactCount; the shares need not
      // add up to 1, and the difference is added to or taken from the first bonus further down.
      var powerScale = new float[][] {
        new float[] { 0.6f, 0.4f },
        new float[] { 0.7f, 0.5f, 0.2f },
        new float[] { 0.8f, 0.5f, 0.25f, 0.1f }
      };

      // A first reroll takes the base defence and base damage bonuses plus the rarity-1 bonus with
      // the smallest value per step, and uses the second share table.
      if (pFirstTimeReroll) {
        ArtifactBonus buffArtiLowestRarity = null;
        foreach (var bonus in bonusInfoList) {
          if (bonus.getId() == ArtifactBonus.ID_BASE_DENFENCE || bonus.getId() == ArtifactBonus.ID_BASE_DAMAGE) {
            bonusInfoselected.Add(bonus);
          }
          if (bonus.getRarity() == 1) {//Blue
            if (buffArtiLowestRarity == null || bonus.getValuePerStep() < buffArtiLowestRarity.getValuePerStep()) {
              buffArtiLowestRarity = bonus;
            }
          }
        }

        // Without any rarity-1 bonus the count falls back to 0 and the first share table applies.
        if (buffArtiLowestRarity != null) {
          bonusArtifactCount = 1;
          bonusInfoselected.Add(buffArtiLowestRarity);
        } else {
          //for any case here to avoid error if anything missed some name.
          bonusArtifactCount = 0;
        }
      } else {
        // --- Since artifact has been changed all feature wsith Prestige ul we can ignore a condition that it has to unlock by prestige. Only minimum two artifact to get some bonus val
        var possibleBonus = new List<ArtifactBonus>();
        var primaryBonus = new List<ArtifactBonus>();
        foreach (var bonus in bonusInfoList) {
          // Candidates must be visible and under their limit; primary ones also go into a separate
          // pool for the mandatory pick.
          if (!bonus.isLimitReached() && bonus.isVisible()) {
            possibleBonus.Add(bonus);

            if (bonus.isPrimary()) {
              primaryBonus.Add(bonus);
            }
          }
        }

        // Cumulative odds on a 1-100 roll: 1-60 gives count 0, 61-90 count 1, 91-100 count 2. A
        // group with at most one unlocked artifact always gets 0.
        int[] chanceList = new int[3] { 60, 90, 100 };
        int[] chanceToRolllevel = new int[3] { 2, 3, 4 };

        //0 -> bonus only 1 attr
        //1 -> blue 1 + green 1
        //2 -> blue 1 + green 2 + cyan 1
        int[][] listRolling = new int[3][] {
          new int[1]{ 0 },
          new int[2]{ 0,1 },
          new int[3]{0,1,2}
        };

        if (pArtifactGroup.getTotalArtifactUnlocked() <= 1) {
          bonusArtifactCount = 0;
        } else {
          int randomind = MathUtils.random(1, 100);
          for (int i = 0, imax = chanceList.Length; i < imax; i++) {
            if (randomind <= chanceList[i]) {
              bonusArtifactCount = i;
              break;
            }
          }
        }

        var maxlevelincr = chanceToRolllevel[bonusArtifactCount];

        // One primary bonus is always taken first and removed from both pools so it cannot be
        // drawn again.
        var mandbuff = MathUtils.random(primaryBonus);
        bonusInfoselected.Add(mandbuff);
        primaryBonus.Remove(mandbuff);
        possibleBonus.Remove(mandbuff);

        var arrRolling = listRolling[bonusArtifactCount];
        var curRollBonusList = new List<ArtifactBonus>();
        // Each rarity listed for the count is drawn once from the remaining candidates, and each
        // pick is removed so no bonus appears twice. With count 2 and no rarity-1 candidates, that
        // draw falls back to rarity 0; any other empty draw ends the rolling early.
        for (int i = 0, imax = arrRolling.Length; i < imax; i++) {
          curRollBonusList.Clear();
          foreach (var bonus in possibleBonus) {
            if (bonus.getRarity() == arrRolling[i]) {
              curRollBonusList.Add(bonus);
            }
          }

          if (curRollBonusList.Count <= 0 && arrRolling[i] == 1 && arrRolling.Length > 2) {
            //roll cyan if it is empty should use lowest color (green instead for this case to bonus alot)
            foreach (var bonus in possibleBonus) {
              if (bonus.getRarity() == 0) {
                curRollBonusList.Add(bonus);
              }
            }
          }

          if (curRollBonusList.Count > 0) {
            var randomPick = MathUtils.random(curRollBonusList);
            bonusInfoselected.Add(randomPick);
            possibleBonus.Remove(randomPick);
          } else {
            break;
          }
        }

        // prevent mand lvl1 effective of mand alloc at left.
        Utils.shuffle(bonusInfoselected);
      }

      // Snapshot of each bonus's allocation before filling, used at the end to measure what this
      // artifact added.
      var countwaved = new float[bonusInfoselected.Count];
      for (int i = 0, imax = countwaved.Length; i < imax; i++) {
        countwaved[i] = bonusInfoselected[i].getCurrentAlloc();
      }

      // custom distribute based of main bonus.
      var totalRPtobeRoll = pArtifact.getBasePower();
      // Worked split with power 1000 and count 1 (shares 0.7, 0.5, 0.2) over three bonuses: 700,
      // 500 and 200 sum to 1400, so 1000 - 1400 is added to the first, leaving 300 and keeping the
      // total at 1000. With count 0 and a single bonus, 600 plus the missing 400 gives it all
      // 1000.
      var powerSpec = powerScale[bonusArtifactCount];
      var rpassigned = new float[bonusInfoselected.Count];
      var rpassigned_dd = 0.0f;
      for (int i = 0, imax = rpassigned.Length; i < imax; i++) {
        var res = powerSpec[i] * totalRPtobeRoll;
        rpassigned[i] = res;
        rpassigned_dd += res;
      }
      rpassigned[0] += (totalRPtobeRoll - rpassigned_dd);

      // assign rp offered
      var res_dd = bonusInfoselected.Count;
      // res_dd starts at the number of selected bonuses and drops by one each time a fill returns
      // nothing or has nobody to pass power to; full passes over the bonuses repeat until it
      // reaches 0, so the loop ends after that many such events, not when each bonus has finished.
      while (res_dd > 0) {
        for (int i = 0, imax = bonusInfoselected.Count; i < imax; i++) {
          // The amount fillPowerPoint returns is taken off this bonus's pool and, when positive,
          // shared equally among the other bonuses still under their limit, with any float
          // leftover going to the last of them; those shares are filled on later passes.
          var res = bonusInfoselected[i].fillPowerPoint(rpassigned[i]);
          rpassigned[i] -= res;
          if (res.CompareTo(0) > 0) {
            //calculate other limit
            var otherlimitcount = 0;
            for (int os = 0, osmax = bonusInfoselected.Count; os < osmax; os++) {
              if (os != i) {
                if (!bonusInfoselected[os].isLimitReached()) {
                  otherlimitcount++;
                }
              }
            }

            if (otherlimitcount <= 0) {
              res_dd--;
            } else {
              // equally multiple into other (this cause other bonus power change???? currente must small incr because can allow lvl2 to first bonus
              var remaining = res / otherlimitcount;

              var lastnotlimit = -1;
              for (int os = 0, osmax = bonusInfoselected.Count; os < osmax; os++) {
                if (os != i) {
                  if (!bonusInfoselected[os].isLimitReached()) {
                    lastnotlimit = os;
                    rpassigned[os] += remaining;
                    res -= remaining;
                  }
                }
              }

              if (lastnotlimit >= 0) {
                rpassigned[lastnotlimit] += res;
              }
            }
          } else {
            res_dd--;
          }
        }
      }

      // The artifact's attributes are rebuilt from scratch, so only what this roll added shows on
      // it.
      pArtifact.resetAllAtt();
      var infoId = bonusInfoselected[0];

      // Each bonus whose allocation grew becomes an attribute of that size; the info id starts at
      // the first selected bonus and moves to any grown bonus of higher rarity, ties keeping the
      // earlier one.
      for (int i = 0; i < bonusInfoselected.Count; i++) {
        var id = bonusInfoselected[i].getId();
        var gained = bonusInfoselected[i].getCurrentAlloc() - countwaved[i];
        if (gained > 0) {
          pArtifact.setAttribute(id, gained);
          if (bonusInfoselected[i].getRarity() > infoId.getRarity()) {
            infoId = bonusInfoselected[i];
          }
        }
      }

      // Saving follows the attribute writes, and the group's bonus info is refreshed again so it
      // reflects the new allocations.
      pArtifact.setInfoId(infoId.getId());
      pArtifact.save();
      pArtifactGroup.updateBonusInfo();
    }

    /// <summary>
    /// One builder is reused by every formatUnit call; the result is copied out with ToString
    /// before the next call clears it.
    /// </summary>
    static StringBuilder mNumberBuilder = new StringBuilder();
    /// <summary>
    /// Shortens a digit string to at most maxNum significant digits plus a suffix: K, M, B or T up
    /// to 15 digits, then repeated letters. Example: "1234567" (7 digits) keeps a leading group of
    /// 1, adds ".23" and "M" for "1.23M". Any fractional part is dropped first, and null or empty
    /// input gives "0".
    /// </summary>
    public static string formatUnit(string pValue, int maxNum = 3) {
      if (string.IsNullOrEmpty(pValue)) {
        return "0";
      }
      var g = pValue.Split('.');
      pValue = g[0];

      int length = pValue.Length;
      if (length <= 3) return pValue;
      // vd is the size of the leading digit group, 1 to 3: 4 digits give 1, 5 give 2 and 6 give 3.
      int vd = ((length - 1) % 3) + 1;
      string vdp0 = pValue.Substring(0, vd);
      // When the leading group already has maxNum or more digits no decimal part is shown, so
      // "123456" becomes "123K".
      if (vd < maxNum) {
        string vdp1 = pValue.Substring(vd, maxNum - vd);
        mNumberBuilder.Clear().Append(vdp0).Append(".").Append(vdp1);
      } else {
        mNumberBuilder.Clear().Append(vdp0);
      }
      if (length > 15) {
        // Past 15 digits every three extra digits move the letter on, and every 78 digits (26
        // letters) add one more copy: 16 digits give "AA", 19 give "BB" and 94 give "AAA".
        int ord = ((length - 16) / 78) + 2;
        int alphord = ((length - 16) / 3) % 26;
        char chrord = (char)(65 + alphord);
        for (int i = 0; i < ord; i++) {
          mNumberBuilder.Append(chrord);
        }
      } else if (length > 12) mNumberBuilder.Append("T");
      else if (length > 9) mNumberBuilder.Append("B");
      else if (length > 6) mNumberBuilder.Append("M");
      else if (length > 3) mNumberBuilder.Append("K");

      return mNumberBuilder.ToString();
    }

    /// <summary>
    /// Reverses formatUnit: the digits are kept without the point, then zeros are appended for the
    /// suffix's power of ten minus the digits that followed the point. Example: "1.23M" collects
    /// "123", M means 6 zeros, two fractional digits leave 4, giving 1230000; "1.23AA" gets 15 - 2
    /// = 13 zeros, i.e. 1.23 × 10^15.
    /// </summary>
    public static BigNumberAlpha toNumber(string pFormatValue) {
      int midNum = pFormatValue.IndexOf(".");
      StringBuilder builder = new StringBuilder();

      string fragment = string.Empty;

      for (int i = 0, imax = pFormatValue.Length; i < imax; i++) {
        var num = pFormatValue[i];
        var numberEach = num.ToString();
        int each = 0;
        // The first non-digit that is not the decimal point starts the suffix, and everything from
        // there on is taken as the suffix.
        if (int.TryParse(numberEach, out each)) {
          builder.Append(numberEach);
        } else {
          if (i != midNum) {
            fragment = pFormatValue.Substring(i);
            break;
          }
        }
      }

      var fragLen = fragment.Length;
      if (fragLen > 0) {
        int default_fragment = 0;
        // A single letter other than K, M, B or T, in either case, adds no zeros.
        if (fragLen == 1) {
          if (fragment == "k" || fragment == "K") {
            default_fragment = 3;//Rate unit + inc(3)  "## ### + 3 zero"
          } else if (fragment == "m" || fragment == "M") {
            default_fragment = 6;
          } else if (fragment == "b" || fragment == "B") {
            default_fragment = 9;
          } else if (fragment == "t" || fragment == "T") {
            default_fragment = 12;
          }
        } else {
          var su = fragment[0].ToString().ToUpper()[0] - 65;
          // Multi-letter suffixes mirror formatUnit: each step from A adds three zeros and each
          // copy beyond two adds 78, so "BB" means 18 zeros and "AAA" means 93.
          default_fragment = (fragLen - 2) * 78 + 15 + su * 3;
        }

        // A midNum of -1 (no point) or 0 skips the adjustment; otherwise the digits collected from
        // position midNum onward are the fractional ones.
        default_fragment = midNum > 0 ? default_fragment - builder.ToString().Substring(midNum).Length : default_fragment;
        for (int i = 0; i < default_fragment; i++) {
          builder.Append(0);
        }
      }
      return new BigNumberAlpha(builder.ToString());
    }

    /// <summary>
    /// Outline and fill colours come in pairs per rarity; any other rarity gets white.
    /// </summary>
    public static Color getRarityColorOutline(int pRarity) {
      if (pRarity == CHARACTER_RARITY.NORMAL) {
        return Utils.hexToColor("035b9a");
      } else if (pRarity == CHARACTER_RARITY.RARE) {
        return Utils.hexToColor("810096");
      } else if (pRarity == CHARACTER_RARITY.EPIC) {
        return Utils.hexToColor("974000");
      }
      return Color.white;
    }

    public static Color getRarityColor(int pRarity) {
      if (pRarity == CHARACTER_RARITY.NORMAL) {
        return Utils.hexToColor("57d2ff");
      } else if (pRarity == CHARACTER_RARITY.RARE) {
        return Utils.hexToColor("ec6cff");
      } else if (pRarity == CHARACTER_RARITY.EPIC) {
        return Utils.hexToColor("f6c547");
      }
      return Color.white;
    }

    /// <summary>
    /// Unknown rarities map to "NONE".
    /// </summary>
    public static string getRarityName(int pRarity) {
      if (pRarity == CHARACTER_RARITY.NORMAL) {
        return "NORMAL";
      } else if (pRarity == CHARACTER_RARITY.RARE) {
        return "RARE";
      } else if (pRarity == CHARACTER_RARITY.EPIC) {
        return "EPIC";
      }
      return "NONE";
    }

    /// <summary>
    /// pPercentage is in percent: 200 at 15 gives 30.
    /// </summary>
    public static float calcPercentage(float pCurrentValue, float pPercentage) {
      return (pCurrentValue * pPercentage) / 100f;
    }

    public static BigNumberAlpha calcPercentage(BigNumberAlpha pCurrentValue, BigNumberAlpha pPercentage) {
      return (pCurrentValue * pPercentage) / 100f;
    }

    /// <summary>
    /// Shortcuts: 0 percent returns a newly constructed BigNumberAlpha and 100 percent returns the
    /// given instance itself rather than a computed value; anything else goes through the
    /// BigNumberAlpha overload.
    /// </summary>
    public static BigNumberAlpha calcPercentage(BigNumberAlpha pCurrentValue, float pPercentage) {
      if (pPercentage == 0) return new BigNumberAlpha();
      BigNumberAlpha result = pCurrentValue;
      if (pPercentage != 100) {
        result = calcPercentage(pCurrentValue, BigNumberAlpha.Create(pPercentage));
      }
      return result;
    }


    /// <summary>
    /// Returns first waves as (previous stage, current stage, next stage). Wave 25 gives stage
    /// index 2, so (11, 21, 31); wave 5 gives (1, 1, 11) because the previous start is clamped to
    /// 1. (currentWave - 1) / 10 is already integer division before floorToInt.
    /// </summary>
    public static Vector3 calcStartWaveStage(int currentWave) {
      var milestoneWC = 10;
      var sWaveId = MathUtils.floorToInt((currentWave - 1) / milestoneWC);
      if (sWaveId < 0) sWaveId = 0;
      var startWave = (sWaveId * milestoneWC) + 1;
      var beforeWave = startWave - milestoneWC;
      var afterWave = startWave + milestoneWC;

      if (beforeWave < 1) {
        beforeWave = 1;
      }
      return new Vector3(beforeWave, startWave, afterWave);
    }

    /// <summary>
    /// Fraction of the stage done, counting the current wave: wave 25 of 21..31 gives 5 / 10 = 0.5
    /// and the last wave, 30, gives 1. Equal start waves make the range zero, which float division
    /// turns into infinity or NaN rather than an exception.
    /// </summary>
    public static float calcStageProgress(int pCurrentWave, int pStartWaveOfCurrentStage, int pStartWaveOfNextStage) {
      //- "x" = surplus = "currentWave" - "startWaveOfStage" + 1
      float surplus = pCurrentWave - pStartWaveOfCurrentStage + 1;
      //- "y" = "startWaveOfStageNext" - "startWaveOfStage"
      float range = pStartWaveOfNextStage - pStartWaveOfCurrentStage;
      return surplus / range;
    }

    /// <summary>
    /// The boss wave is the last wave before the next stage begins, e.g. wave 30 when the next
    /// stage starts at 31.
    /// </summary>
    public static bool isBossWave(int pCurrentWave, int pStartWaveOfNextStage) {
      return pCurrentWave == pStartWaveOfNextStage - 1;
    }

    /// <summary>
    /// Every fifth wave qualifies, which already covers every tenth; wave 0 and below never
    /// qualify.
    /// </summary>
    public static bool isMiniBossOrBossWave(int pCurrentWave) {
      return pCurrentWave > 0 && (pCurrentWave % 5 == 0 || pCurrentWave % 10 == 0);
    }

    //pSpecSeconds and pSpecWave use spec when offline from app/quit app/pause app
    public static BigNumberAlpha calcOfflineGold(long pSpecSeconds = -1, int pSpecWave = -1, bool random = true) {
      // Simulates offline farming wave by wave from simWave until the time budget is spent, then
      // applies the allies' gold artifact bonus. A positive pSpecSeconds is used as given,
      // otherwise the stored offline time capped at its maximum; zero or negative time returns
      // null.
      var gc = GameData.getInstance();
      var gpg = gc.getGamePlayGroup();

      var offlineSeconds = 0L;
      if (pSpecSeconds > 0) {
        offlineSeconds = pSpecSeconds;
      } else {
        offlineSeconds = gpg.getOfflineSeconds();
        var maxOfflineSeconds = (long)gpg.getMaxOfflineSeconds();
        if (offlineSeconds > maxOfflineSeconds) {
          offlineSeconds = maxOfflineSeconds;
        }
      }

      var simWave = pSpecWave < 0 ? gpg.getCurrentWave() : pSpecWave;
      var seconds = offlineSeconds;

      if (seconds <= 0) {
        return null;
      }
      BigNumberAlpha alliesDps = new BigNumberAlpha();
      BigNumberAlpha alliesMaxHp = new BigNumberAlpha();
      var teamMembers = gc.getAlliesGroup().getTeamMembers();
      // calcAlliesPower writes the team's summed damage per second into alliesMaxHp and the summed
      // hp times dps into alliesDps, in that order.
      calcAlliesPower(teamMembers, out alliesMaxHp, out alliesDps);
      BigNumberAlpha waveAtk = new BigNumberAlpha();
      BigNumberAlpha waveHp = new BigNumberAlpha();
      BigNumberAlpha wavePower = new BigNumberAlpha();
      BigNumberAlpha waveGold = new BigNumberAlpha();
      BigNumberAlpha totalGold = new BigNumberAlpha();

      BigNumberAlpha remainSeconds = new BigNumberAlpha(seconds);
      do {
        calcEnemiesPower(gc, simWave, out waveAtk, out waveHp, out wavePower, out waveGold, random);
        // A wave whose power is below alliesDps counts as cleared: its gold is banked, it costs
        // waveHp / alliesMaxHp + 25 seconds and the next wave is tried. Example: a budget of 100
        // and waves of 50 hp against 2 give 25 + 25 = 50 seconds each, so two waves clear and the
        // loop stops at 0.
        if (alliesDps.CompareTo(wavePower) > 0) {

          totalGold.Add(waveGold);
          remainSeconds = remainSeconds - (waveHp / alliesMaxHp + 25f);
          simWave++;
        } else {
          // The first wave not beaten ends the simulation: the remaining time is turned into
          // repeat clears of that wave, each lasting the slower of the two time estimates plus 25
          // seconds.
          var secondReqKilling = waveHp / alliesMaxHp;
          var slowWaveToTime = wavePower / alliesDps;
          var tGold = (remainSeconds * waveGold / (BigNumberAlpha.Max(secondReqKilling, slowWaveToTime) + 25f));
          totalGold.Add(tGold);
          remainSeconds = new BigNumberAlpha();
        }
      } while (remainSeconds.CompareTo(0) > 0);

      // The item bonus argument is BuffData.ZERO, so only the artifact side contributes.
      var offlineReward = calcBonusValue(totalGold,
        gc.getArtifactGroup().getAlliesArtifactBonus(), BuffData.ZERO,
        BuffData.ID_BASE_GOLD);

      // Precedence makes this (0.75 * siloLevel > 0) ? 2 : 1, so any positive silo level doubles
      // the reward and a level of 0 or less leaves it as is.
      var s12Gold = 0.75f * gpg.getSiloLevel() > 0 ? 2 : 1;

      return offlineReward * s12Gold;
    }

    /// <summary>
    /// Estimates where the player resumes after being away: whole stages are skipped while the team
    /// is far stronger, the skipped waves pay their gold and cost time, and any time left is farmed
    /// through calcOfflineGold. Under 30 seconds away, pToWave is -1 and pGold null.
    /// </summary>
    public static void calcStartGameInfo(out int pToWave, out BigNumberAlpha pGold) {
      var minMinsConsider = 30;
      GameData gc = GameData.getInstance();
      var gpg = gc.getGamePlayGroup();
      var offlineSeconds = gpg.getOfflineSeconds();

      if (offlineSeconds < minMinsConsider) {
        pToWave = -1;
        pGold = null;
      } else {
        BigNumberAlpha alliesDps = new BigNumberAlpha();
        BigNumberAlpha alliesHp = new BigNumberAlpha();
        var teamMembers = gc.getAlliesGroup().getTeamMembers();
        calcAlliesPower(teamMembers, out alliesHp, out alliesDps);
        int currentWave = gpg.getCurrentWave();
        int toWave = currentWave;
        // Starts from the last wave of the current stage: wave 23 lies in 21..30, so nextWave is
        // 30.
        int nextWave = (int)calcStartWaveStage(currentWave).z - 1;

        int inspee = 0;
        long remainSeconds = offlineSeconds;

        BigNumberAlpha waveAtk = new BigNumberAlpha();
        BigNumberAlpha waveHp = new BigNumberAlpha();
        BigNumberAlpha wavePower = new BigNumberAlpha();
        BigNumberAlpha waveGold = new BigNumberAlpha();
        while (true) {
          waveAtk.Clear();
          waveHp.Clear();
          wavePower.Clear();
          waveGold.Clear();
          calcEnemiesPower(gc, nextWave, out waveAtk, out waveHp, out wavePower, out waveGold, true);

          // A stage is skipped while at least 30 seconds remain and alliesDps, which holds the
          // hp-times-dps sum, is more than five times the wave power; each skip adds 10 waves,
          // costs 30 seconds and sets toWave to the wave after, e.g. 30 to 40 with toWave 41.
          if (remainSeconds >= minMinsConsider && alliesDps.CompareTo(5 * wavePower) > 0) {
            nextWave += 10;
            toWave = nextWave + 1;
            remainSeconds -= minMinsConsider;
          } else {
            break;
          }
          if (remainSeconds < minMinsConsider) break;
          inspee++;
          // At most 100 skips are taken.
          if (inspee >= 100) break;
        }

        BigNumberAlpha totalTimePerWaveWasted = BigNumberAlpha.Create(0);
        BigNumberAlpha totalGold = BigNumberAlpha.Create(0);
        // Gold and time are tallied for each wave from the current one up to but not including
        // toWave; with no skip toWave equals currentWave and nothing is added.
        for (int i = currentWave; i < toWave; i++) {
          waveAtk.Clear();
          waveHp.Clear();
          wavePower.Clear();
          waveGold.Clear();
          calcEnemiesPower(gc, i, out waveAtk, out waveHp, out wavePower, out waveGold, true);

          totalGold.Add(waveGold);
          totalTimePerWaveWasted = totalTimePerWaveWasted + (waveHp / alliesHp + 25f);
        }

        //just reduce time and gain gold.
        if (totalTimePerWaveWasted.CompareTo(BigNumberAlpha.Create(offlineSeconds)) >= 0) {
          offlineSeconds = 0;
        } else {
          offlineSeconds -= totalTimePerWaveWasted.ToInt();
        }

        //just kill offline the rest
        if (offlineSeconds.CompareTo(0) > 0) // still there
        {
          // Leftover time is capped at the maximum before simulating, and calcOfflineGold then
          // starts from the stored current wave, not from toWave.
          long OfflineMax = gpg.getMaxOfflineSeconds();
          if (offlineSeconds.CompareTo(OfflineMax) > 0) {
            offlineSeconds = OfflineMax;
          }

          totalGold.Add(calcOfflineGold(offlineSeconds));
        }

        pToWave = toWave;
        pGold = totalGold;
      }
    }

    /// <summary>
    /// Sums the stats of every enemy in the wave at the stage level (wave 25 uses level 3): attack,
    /// hp, bounty, and power, which is damage divided by attack speed times hp.
    /// </summary>
    public static void calcEnemiesPower(GameData pGameData, int pCurrentWave
      , out BigNumberAlpha pWaveAtk, out BigNumberAlpha pWaveHp, out BigNumberAlpha pWavePower, out BigNumberAlpha pWaveGold, bool random = true) {
      int stage = calcStage(pCurrentWave);
      var stageVar = BigNumberAlpha.Create(stage);
      WaveData pw = pGameData.getEnemyWave(pCurrentWave, random);
      var pds = new List<CharacterData>();
      pw.fillEnemies(pds, pGameData.getEnemyGroup());
      // With no enemies all four outputs stay as this one newly constructed object; the fst flag
      // lets the first enemy replace it instead of adding to it.
      pWaveAtk = pWaveHp = pWavePower = pWaveGold = new BigNumberAlpha();
      bool fst = false;
      for (int i = 0; i < pds.Count; i++) {
        var enemy = pds[i];
        var bad = enemy.getBiggestAttackData();
        BigNumberAlpha dmg = bad.getDamageByLevel(stage);
        var hp = enemy.getHpByLevel(stage);
        var boun = enemy.getBountyByLevel(stage);
        BigNumberAlpha spee = dmg / bad.getAttackSpeed(0);
        BigNumberAlpha str = spee * hp;

        pWaveAtk = fst ? pWaveAtk + dmg : dmg;
        pWaveHp = fst ? pWaveHp + hp : hp;
        pWaveGold = fst ? pWaveGold + boun : boun;
        pWavePower = fst ? pWavePower + str : str;

        fst = true;
      }
    }

    /// <summary>
    /// Gold of a wave is the sum of each enemy's getBounty(), whereas calcEnemiesPower uses the
    /// level-scaled bounty.
    /// </summary>
    public static BigNumberAlpha calcGoldOfWave(int wave) {
      BigNumberAlpha waveGold = new BigNumberAlpha();
      int stage = calcStage(wave);
      var setageVar = BigNumberAlpha.Create(stage);
      GameData gd = GameData.getInstance();
      WaveData pw = gd.getEnemyWave(wave);
      var pds = new List<CharacterData>();
      pw.fillEnemies(pds, gd.getEnemyGroup());

      string nameList = string.Empty;
      bool fst = false;
      foreach (var a in pds) {
        BigNumberAlpha bounty = a.getBounty();
        waveGold = fst ? waveGold + bounty : bounty;

        fst = true;
        nameList += a.getName() + ":" + a.getBounty().GetKKKString() + " ";
      }

      return waveGold;
    }
    /// <summary>
    /// The first output is the summed dps of the given allies and the second the summed product of
    /// each ally's hp and dps; an empty list leaves both as newly constructed values.
    /// </summary>
    public static void calcAlliesPower(List<CharacterData> pEquippedAllies, out BigNumberAlpha pAlliesDps, out BigNumberAlpha pAlliesPower) {
      pAlliesDps = new BigNumberAlpha();
      var atk = new BigNumberAlpha();
      pAlliesPower = new BigNumberAlpha();

      foreach (var tm in pEquippedAllies) {
        BigNumberAlpha hp = tm.getHp();
        BigNumberAlpha dps = calcAlliesDps(tm);
        atk = hp;
        pAlliesDps = pAlliesDps + dps;
        pAlliesPower = pAlliesPower + (hp * dps);
      }
    }

    /// <summary>
    /// Damage with artifact and item bonuses for base damage and for a special attack id (the melee
    /// id, or that id plus 2 for ranged), times a crit multiplier, divided by the attack speed of
    /// the attack returned by getBiggestAttackData.
    /// </summary>
    private static BigNumberAlpha calcAlliesDps(CharacterData pCharacter) {
      var iBonus = pCharacter.getItemBonus(); //attr bonus from currency
      var aBonus = pCharacter.getArtifactBonus();//percentage
      var atkData = pCharacter.getBiggestAttackData();
      var atkSpeed = atkData.getAttackSpeed(0); //item bonus not change.ignore

      BigNumberAlpha rDamage = atkData.getDamage(false); //bonus only from non global bonus.
      BigNumberAlpha fDamage = calcBonusValue(rDamage, aBonus, iBonus, BuffData.ID_BASE_DAMAGE, BuffData.ID_SPEICAL_ATK_ATK_MELEE + (atkData.isMelee() ? 0 : 2)); //assume that all dmg of melee would use the same buff
      var critRate = pCharacter.getCritChance(); //from item only

      //10k is used as divider to get a scale percentage
      // A crit hits for 200 % raised by the crit damage bonus, as in AttackData.
      var critBonusVal = calcBonusValue(200, aBonus, iBonus, BuffData.ID_ATK_CRIT);
      // Example: crit chance 10 with no crit bonus keeps 200, giving 1 + 10 * 100 / 10000 = 1.1,
      // i.e. ten percent more damage on average.
      var critMult = BigNumberAlpha.Create(1 + (critRate * (critBonusVal - 100) / 10000));//counted from how many time will it doubled to this.

      BigNumberAlpha fDPS = fDamage * critMult / atkSpeed;

      return fDPS;

    }

    private static BigNumberAlpha calcNextValue(BigNumberAlpha pBaseValue, BigNumberAlpha pValuePerLevel, BigNumberAlpha pStage) {
      return pBaseValue + (pValuePerLevel * pStage);
    }

    /// <summary>
    /// Every unit type yields 0 here, so the roll in dropItem uses a chance of 0.
    /// </summary>
    private static float calcItemDropRate(int pUnitType) {
      if (pUnitType == UNIT_TYPE.BOSS) {
        return 0f;
      } else if (pUnitType == UNIT_TYPE.MINI_BOSS) {
        return 0f;
      }

      return 0f;
    }

    /// <summary>
    /// On a successful roll a random unlocked character receives one craft item of a type drawn by
    /// MathUtils.random(0, 2), and the result maps that character's id to (item type, quantity)
    /// pairs; a failed roll returns an empty dictionary.
    /// </summary>
    public static Dictionary<int, List<Vector2>> dropItem(GameCharacterController pFromCharacter) {
      Dictionary<int, List<Vector2>> items = new Dictionary<int, List<Vector2>>();
      var gameData = GameData.getInstance();

      float percent = calcItemDropRate(pFromCharacter.getData().getUnitType());
      if (MathUtils.randomChance(percent, 1000)) {
        CharacterData data = LogicGeneral.getRandomCharacter(true, true, -1, LOCKED_CHECK_STATUS.UNLOCKED);

        int itemType = MathUtils.random(0, 2);
        int quantity = 1;

        data.collectItemCraft(itemType, quantity);

        if (items.ContainsKey(data.getId())) {
          items[data.getId()].Add(new Vector2(itemType, quantity));
        } else {
          items.Add(data.getId(), new List<Vector2> { new Vector2(itemType, quantity) });
        }
      }

      return items;
    }

    /// <summary>
    /// Returns (chance out of 1000, crystal count): boss 50 and 10, mini boss 10 and 5, other units
    /// 0 and 1.
    /// </summary>
    private static Vector2 calcCrystalDropRateAndQuantity(int pUnitType) {
      if (pUnitType == UNIT_TYPE.BOSS) {
        return new Vector2(50f, 10f);
      } else if (pUnitType == UNIT_TYPE.MINI_BOSS) {
        return new Vector2(10f, 5f);
      }

      return new Vector2(0f, 1f);
    }

    public static void dropCrystal(GameCharacterController pFromCharacter) {
      //Multiply the default drop rate with any existing bonuses.
      //Note that 50 means 50 out of 1k (5%)
      Vector2 g = calcCrystalDropRateAndQuantity(pFromCharacter.getData().getUnitType());
      // The loot artifact bonus raises the chance as a percentage: a boss with a 20 percent bonus
      // rolls at 60 out of 1000.
      float percent = calcBonusValue(g.x, GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus(), BuffData.ZERO, BuffData.ID_ALLIESD_LOOT);

      if (MathUtils.randomChance(percent, 1000)) {
        int quantity = (int)g.y;
        if (quantity > 0) {
          GiftsManager.instance.giftCrystal(quantity, pFromCharacter.transform);
        }
      }
    }

    /// <summary>
    /// Rebuilds the three attributes of an item from its star and level, using pSpecLevel or
    /// pSpecStar when they are 0 or more. Example: star 3 and level 4 give a main value of 3 * 4 *
    /// 100 = 1200, a first sub value of 2 * gainPerStar and a second sub value of 0.
    /// </summary>
    public static void createItemAtt(ItemCraftInfo pInfo, ItemData pItem, int pSpecLevel = -1, int pSpecStar = -1) {
      var gameData = GameData.getInstance();
      var d = gameData.getItemInfo(pInfo.getOwer(), pInfo.getItemType());
      ItemBonus main = gameData.getItemBonus(d.mainAtt);
      ItemBonus sub1 = gameData.getItemBonus(d.subAtt1);
      ItemBonus sub2 = gameData.getItemBonus(d.subAtt2);

      int lvl1 = pSpecLevel < 0 ? pInfo.getLevel() : pSpecLevel;
      int star1 = pSpecStar < 0 ? pInfo.getStar() : pSpecStar;


      float mVal = star1 * lvl1 * 100; //fixed

      float sVal1 = 0f;
      if (star1 > 1) {
        sVal1 = (star1 - 1) * sub1.getGainPerStar();
      }

      // A value above the sub-attribute maximum, or a negative one, is replaced by the maximum;
      // zero stays zero.
      if (sVal1 > sub1.getMaximum() || sVal1 < 0) {
        sVal1 = sub1.getMaximum();
      }

      float sVal2 = 0f;
      // The second sub-attribute only starts growing above star 5.
      if (star1 > 5) {
        sVal2 = (star1 - 5) * sub2.getGainPerStar();
      }

      if (sVal2 > sub2.getMaximum() || sVal2 < 0) {
        sVal2 = sub2.getMaximum();
      }

      // Attributes are cleared and base power set to 0 before the three values are written.
      pItem.resetAllAtt();
      pItem.setBasePower(0);
      pItem.setAttribute(d.mainAtt, mVal);
      pItem.setAttribute(d.subAtt1, sVal1);
      pItem.setAttribute(d.subAtt2, sVal2);
    }

    private static CharacterData calcCharacterReceivedItem(List<CharacterData> pCharList) {
      return MathUtils.random(pCharList);
    }

    /// <summary>
    /// Draws a random character from the list picked by pStatus, filtered by rarity (-1 for any)
    /// and attack style: both flags accept everyone, range accepts anyone with a ranged attack,
    /// melee accepts only those with melee and no ranged attack. An unknown pStatus leaves the list
    /// empty, and an empty result returns null.
    /// </summary>
    public static CharacterData getRandomCharacter(bool pIsMelee, bool pIsRange, int pRarity = -1, int pStatus = LOCKED_CHECK_STATUS.UNLOCKED, int execptId = -1) {
      List<CharacterData> listChar = new List<CharacterData>();

      if (pStatus == LOCKED_CHECK_STATUS.ALL) {
        listChar = GameData.getInstance().getAlliesGroup().getAllCharacters();
      } else if (pStatus == LOCKED_CHECK_STATUS.ALLOW_COLLECT) {
        listChar = GameData.getInstance().getAlliesGroup().getCollectableCharacters();
      } else if (pStatus == LOCKED_CHECK_STATUS.UNLOCKED) {
        listChar = GameData.getInstance().getAlliesGroup().getUnlockedCharacters();
      } else if (pStatus == LOCKED_CHECK_STATUS.TEAM_MEMBER) {
        listChar = GameData.getInstance().getAlliesGroup().getTeamMembers();
      }

      List<int> foundAvailable = new List<int>();

      int unitlen = listChar.Count;

      bool isBoth = (pIsRange && pIsMelee);
      for (int i = unitlen - 1; i >= 0; i--) {
        CharacterData c = listChar[i];
        if (pRarity != -1 && c.getRarity() != pRarity) continue;
        if (isBoth) {
          foundAvailable.Add(i);
        } else if (pIsRange && c.hasRangeAttack()) {
          foundAvailable.Add(i);
        } else if (pIsMelee && c.hasMeleeAttack() && !c.hasRangeAttack()) {
          foundAvailable.Add(i);
        }
      }

      if (foundAvailable.Count > 0) {
        if (execptId != -1) {
          // foundAvailable holds list indices, and Remove drops the entry whose value equals
          // execptId, if any.
          foundAvailable.Remove(execptId);
        }
        if (foundAvailable.Count > 0) {
          return listChar[foundAvailable[UnityEngine.Random.Range(0, foundAvailable.Count)]];
        }
        return null;
      }

      return null;
    }


    /// <summary>
    /// Returns the character whose id equals the item's heroID, or null when none matches.
    /// </summary>
    public static CharacterData getCharacter(int itemId) {
      GameData gameData = GameData.getInstance();
      AlliesGroup aGroup = gameData.getAlliesGroup();
      List<CharacterData> listChar = GameData.getInstance().getAlliesGroup().getAllCharacters();

      ItemAtt itematt = gameData.getItemAtt(itemId);
      for (int i = 0; i < listChar.Count; i++) {
        if (itematt.heroID == listChar[i].getId()) {
          return listChar[i];
        }
      }

      return null;
    }

    /// <summary>
    /// Applies the artifact and item bonuses for the given ids. The first id decides both whether
    /// the bonus raises or lowers the value and, through its item bonus definition when one exists,
    /// whether the item bonus is added to the artifact bonus (the default) or applied after it.
    /// </summary>
    public static float calcBonusValue(float pOrignValue, BuffData pArtifact, BuffData pItem, params int[] pBonusIds) {
      bool isInc = BuffData.isIncrease(pBonusIds[0]);
      var isAddToBase = true;
      var itBonusOne = GameData.getInstance().getItemBonus(pBonusIds[0]);
      if (itBonusOne != null) {
        isAddToBase = itBonusOne.isAddToBase();
      }

      return calcBonusValue(pOrignValue,
        pArtifact.getAttribute(pBonusIds),
        pItem.getAttribute(pBonusIds),
        isAddToBase, isInc);
    }
    /// <summary>
    /// Example with 100, artifact 50 and item 20: added to base gives 100 * 1.7 = 170, applied
    /// after gives 150 * 1.2 = 180; as a decrease they give 100 / 1.7 ≈ 58.8 and 100 / 1.5 / 1.2 ≈
    /// 55.6.
    /// </summary>
    private static float calcBonusValue(float pOrignValue, float pArtifactBonus, float pItemBonus, bool pItemAddToBase, bool pIncrease) {
      return pItemAddToBase ?
        calcBonusValue(pOrignValue, pArtifactBonus + pItemBonus, pIncrease) :
        calcBonusValue(calcBonusValue(pOrignValue, pArtifactBonus, pIncrease), pItemBonus, pIncrease);
    }
    // it is the order in bonus to calculate, .
    //(value + %artifact) + %item

    public static float calcBonusValue(float pOrignValue, float pBonusPercentage, bool pIncrease) {
      //pBonusPercentage = 100 -> twice as base value
      if (pBonusPercentage != 0) {
        // A decrease divides by the raised factor, so no positive percentage drives the value to
        // zero: 100 percent halves it.
        if (pIncrease) {
          return pOrignValue * (1 + (pBonusPercentage / 100f));
        } else {
          return pOrignValue / (1 + (pBonusPercentage / 100f));
        }
      }
      return pOrignValue;

    }
    /// <summary>
    /// Unlike calcBonusValue, a decrease subtracts the percentage directly: 100 at 20 gives 80
    /// instead of about 83.3, and 100 percent or more gives 0 or a negative value.
    /// </summary>
    public static float calcBonusValueDirectlty(float pOrignValue, float pBonusPercentage, bool pIncrease) {
      //pBonusPercentage = 100 -> twice as base value
      if (pBonusPercentage != 0) {
        if (pIncrease) {
          return pOrignValue * (1 + (pBonusPercentage / 100f));
        } else {
          return pOrignValue * (1 - (pBonusPercentage / 100f));
        }
      }
      return pOrignValue;

    }
    /// <summary>
    /// BigNumberAlpha counterpart with the same rules for direction and combination order.
    /// </summary>
    public static BigNumberAlpha calcBonusValue(BigNumberAlpha pOrignValue, BuffData pArtifact, BuffData pItem, params int[] pBonusIds) {
      bool isInc = BuffData.isIncrease(pBonusIds[0]);
      var isAddToBase = true;
      var itBonusOne = GameData.getInstance().getItemBonus(pBonusIds[0]);
      if (itBonusOne != null) {
        isAddToBase = itBonusOne.isAddToBase();
      }
      return calcBonusValue(pOrignValue,
        pArtifact.getAttribute(pBonusIds),
        pItem.getAttribute(pBonusIds),
        isAddToBase, isInc);
    }

    private static BigNumberAlpha calcBonusValue(BigNumberAlpha pOrignValue, float pArtifactBonus, float pItemBonus, bool pItemAddToBase, bool pIncrease) {
      return pItemAddToBase ?
        calcBonusValue(pOrignValue, pArtifactBonus + pItemBonus, pIncrease) :
        calcBonusValue(calcBonusValue(pOrignValue, pArtifactBonus, pIncrease), pItemBonus, pIncrease);
    }
    // it is the order in bonus to calculate, .
    //(value + %artifact) + %item

    public static BigNumberAlpha calcBonusValue(BigNumberAlpha pOrignValue, float pBonusPercentage, bool pIncrease) {
      //pBonusPercentage = 100 -> twice as base value
      if (pBonusPercentage != 0) {
        if (pIncrease) {
          // Same arithmetic as the float version, written as v + v * p / 100 for an increase and v
          // * 100 / (100 + p) for a decrease.
          return pOrignValue + ((pOrignValue * pBonusPercentage) / 100f);
        } else {
          return (pOrignValue * 100) / (100 + pBonusPercentage);
        }
      }
      return pOrignValue;

    }

    /// <summary>
    /// Weighted pick over the casino table. Int Random.Range leaves out the top, so with rates 50,
    /// 30, 20 the roll is 0-99 and 60 lands on the second entry. A prize tied to a rarity the
    /// player has no collectable character of is rejected and the whole pick repeated recursively.
    /// </summary>
    public static CasinoRewardDefinition calRouletteReward() {
      GameData gameData = GameData.getInstance();
      CasinoRewardDefinition result = null;
      List<CasinoRewardDefinition> allDatas = gameData.rewardGroup.getCasinoData();
      float totalRate = 0;
      for (int i = 0; i < allDatas.Count; i++) {
        totalRate += allDatas[i].rate;
      }
      // The total is truncated to an int for the roll, so fractional rates shift the odds
      // slightly.
      int randomIndex = UnityEngine.Random.Range(0, (int)totalRate);
      float starFrom = 0;
      for (int i = 0; i < allDatas.Count; i++) {
        starFrom += allDatas[i].rate;
        if (starFrom > randomIndex) {
          result = allDatas[i];
          break;
        }
      }

      if (result != null) {
        if (result.rewardType == REWARD_TYPE.ARCHER && !hasHero(CHARACTER_RARITY.RARE)) {
          return calRouletteReward();
        }

        if (result.rewardType == REWARD_TYPE.MAGE && !hasHero(CHARACTER_RARITY.EPIC)) {
          return calRouletteReward();
        }

        if (result.rewardType == REWARD_TYPE.TANKER && !hasHero(CHARACTER_RARITY.NORMAL)) {
          return calRouletteReward();
        }
      }
      return result;
    }
    /// <summary>
    /// Builds up to three character offers, at most one per rarity. With 60 percent odds, one
    /// collectable character fewer than 5 cards from its next target is offered first; each rarity
    /// not yet covered then gets a random character from the allies group when one exists.
    /// </summary>
    public static List<CharacterData> calcCharacterOffers() {
      List<CharacterData> characters = new List<CharacterData>();
      List<CharacterData> nearUnlockedCharacter = new List<CharacterData>();
      GameData gameData = GameData.getInstance();
      AlliesGroup ag = gameData.getAlliesGroup();
      bool containNormal = false;
      bool containRare = false;
      bool containEpic = false;
      int chance = UnityEngine.Random.Range(0, 100);
      if (chance < 60) {
        List<CharacterData> charDatas = ag.getCollectableCharacters();
        for (int i = 0; i < charDatas.Count; i++) {
          long cardCollected = charDatas[i].getCardCollected();
          long nextTarget = charDatas[i].getNextTarget();
          if (nextTarget - cardCollected < 5) {
            nearUnlockedCharacter.Add(charDatas[i]);
          }
        }

        if (nearUnlockedCharacter.Count > 0) {
          CharacterData star = nearUnlockedCharacter[UnityEngine.Random.Range(0, nearUnlockedCharacter.Count)];
          if (star.getRarity() == CHARACTER_RARITY.NORMAL) {
            containNormal = true;
          } else if (star.getRarity() == CHARACTER_RARITY.RARE) {
            containRare = true;
          } else if (star.getRarity() == CHARACTER_RARITY.EPIC) {
            containEpic = true;
          }
          characters.Add(star);
        }
      }
      if (!containNormal || !containRare || !containEpic) {
        if (!containNormal) {
          CharacterData normalChar = ag.getRandomCharacter(CHARACTER_RARITY.NORMAL);
          if (normalChar != null) {
            characters.Add(normalChar);
          }
        }

        if (!containRare) {
          CharacterData rareChar = ag.getRandomCharacter(CHARACTER_RARITY.RARE);
          if (rareChar != null) {
            characters.Add(rareChar);
          }
        }

        if (!containEpic) {
          CharacterData epicChar = ag.getRandomCharacter(CHARACTER_RARITY.EPIC);
          if (epicChar != null) {
            characters.Add(epicChar);
          }
        }
      }

      return characters;
    }

    /// <summary>
    /// Offers at most one helmet, one glove and one armour among items whose heroID belongs to a
    /// current team member; shuffling first makes each a random pick of its type.
    /// </summary>
    public static List<ItemAtt> calcEquipmentOffers() {
      GameData gameData = GameData.getInstance();
      AlliesGroup ag = gameData.getAlliesGroup();
      List<CharacterData> teamMembers = ag.getTeamMembers();
      List<ItemAtt> equipments = gameData.getAllItemAtts();

      List<ItemAtt> memberEquipments = new List<ItemAtt>();

      foreach (ItemAtt eachEquipment in equipments) {
        foreach (CharacterData eachMember in teamMembers) {
          if (eachEquipment.heroID == eachMember.getId()) {
            memberEquipments.Add(eachEquipment);
          }
        }
      }

      List<ItemAtt> result = new List<ItemAtt>();
      new System.Random().Shuffle(memberEquipments);
      for (int i = 0; i < memberEquipments.Count; i++) {
        if (memberEquipments[i].itemType == EQUIPMENT_TYPE.HELMET) {
          result.Add(memberEquipments[i]);
          memberEquipments.RemoveAt(i);
          break;
        }
      }

      for (int i = 0; i < memberEquipments.Count; i++) {
        if (memberEquipments[i].itemType == EQUIPMENT_TYPE.GLOVE) {
          result.Add(memberEquipments[i]);
          memberEquipments.RemoveAt(i);
          break;
        }
      }

      for (int i = 0; i < memberEquipments.Count; i++) {
        if (memberEquipments[i].itemType == EQUIPMENT_TYPE.ARMOUR) {
          result.Add(memberEquipments[i]);
          memberEquipments.RemoveAt(i);
          break;
        }
      }
      return result;
    }

    // the function returns cost of sum(a+ b*x) for x from from to to
    public static int calcDailyOfferCosts(int rarity, int from, int to) {
      int a = 0;
      int b = 0;

      // we start a, b configuration for each hero rarity
      switch (rarity) {
        case 0: {
            a = 25;
            b = 5;
            break;
          }
        case 1: {
            a = 100;
            b = 10;
            break;
          }
        case 2: {
            a = 200;
            b = 25;
            break;
          }
      }

      // then calculate total price
      int totalPrice = 0;
      for (int x = from; x < to; x++) {
        totalPrice += a + b * x;
      }

      return totalPrice;
    }

    /// <summary>
    /// World index from a wave, 20 stages per world counting from 0: waves 1-200 are world 0 and
    /// wave 201 is world 1.
    /// </summary>
    public static int calcWorldStep(int pCurrentWave) {
      int stage = calcStage(pCurrentWave);
      int worldStep = (stage - 1) / 20;

      return worldStep;
    }

    /// <summary>
    /// Depends only on pCurrentWorld: world 0 starts at stage 1 and world 2 at stage 41.
    /// </summary>
    public static int calcStartStageOfWorld(int pCurrentStage, int pCurrentWorld) {
      return pCurrentWorld * 20 + 1;
    }


    ////pItemsData : Vec2 ( itemid, quantity )
    public static Dictionary<int, List<Vector2>> addItemsToCharacter(List<Vector2> pItemsData, int pStatus = LOCKED_CHECK_STATUS.UNLOCKED) {
      // Each (item id, quantity) pair is credited to the character owning that item, and the
      // result groups the credited (item type, quantity) pairs by that character's id, so several
      // items for one character share a list.
      Dictionary<int, List<Vector2>> result = new Dictionary<int, List<Vector2>>();
      foreach (Vector2 eachItem in pItemsData) {
        int itemId = (int)eachItem.x;

        ItemAtt itemAtt = GameData.getInstance().getItemAtt(itemId);
        int quantity = (int)eachItem.y;

        /**
         * at 0   helmet
         *    1   glove
         *    2   armor
         */

        var itemType = itemAtt.itemType;

        // create test subject of the item
        CharacterData pCharacterData = LogicGeneral.getCharacter(itemId);

        // collectItemCraft takes the item type rather than the id, and the result records the type
        // as well.
        pCharacterData.collectItemCraft(itemType, quantity);

        if (result.ContainsKey(pCharacterData.getId())) {
          result[pCharacterData.getId()].Add(new Vector2(itemType, quantity));
        } else {
          result.Add(pCharacterData.getId(), new List<Vector2> { new Vector2(itemType, quantity) });
        }
      }
      return result;
    }

    public static void addItemDirectly(CharacterData character, int pItemType, int pQuantity) {
      character.collectItemCraft(pItemType, pQuantity);
    }

    /// <summary>
    /// With itemType -1 a random item of one random character is returned; any other value is used
    /// as a position in that character's item list, not matched against item types.
    /// </summary>
    public static ItemAtt getRandomItem(int itemType = -1, int pHeroStatus = 2) {
      GameData gameData = GameData.getInstance();
      List<ItemAtt> validItems = getRandomHeroItems(pHeroStatus);

      if (itemType == -1) {
        return validItems[UnityEngine.Random.Range(0, validItems.Count)];
      } else {
        return validItems[itemType];
      }
    }

    //Get a list of equipments for a random character
    public static List<ItemAtt> getRandomHeroItems(int pHeroStatus) {
      // Picks one random character and returns every item whose heroID matches it.
      Dictionary<int, List<ItemAtt>> list = new Dictionary<int, List<ItemAtt>>();

      AlliesGroup agData = GameData.getInstance().getAlliesGroup();
      var itemAtts = GameData.getInstance().getItemAtts();

      List<CharacterData> allChars = new List<CharacterData>();
      // Starts at pHeroStatus and steps the status number down one at a time until a status yields
      // characters or the number drops below 0.
      for (; allChars.Count == 0 && pHeroStatus >= 0; pHeroStatus--) {
        allChars = new List<CharacterData>();
        if (pHeroStatus == LOCKED_CHECK_STATUS.ALL) {
          allChars = agData.getAllCharacters();
        } else if (pHeroStatus == LOCKED_CHECK_STATUS.ALLOW_COLLECT) {
          allChars = agData.getCollectableCharacters();
        } else if (pHeroStatus == LOCKED_CHECK_STATUS.UNLOCKED) {
          allChars = agData.getUnlockedCharacters();
        } else if (pHeroStatus == LOCKED_CHECK_STATUS.TEAM_MEMBER) {
          allChars = agData.getTeamMembers();
        }
      }



      List<ItemAtt> result = new List<ItemAtt>();
      int index = UnityEngine.Random.Range(0, allChars.Count);
      var targetChar = allChars[index];

      foreach (var itemEntrySets in itemAtts) {
        foreach (var item in itemEntrySets.Value) {
          if (item.heroID == targetChar.getId()) {
            result.Add(item);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Grants or previews one reward. With useLater nothing is granted, but random choices are
    /// still made and stored in the returned RewardWillShow (ids, plus amount strings for gold,
    /// gems and farm gold), so the RewardWillShow overload can grant exactly that later. pNoFX adds
    /// currencies straight to the groups instead of going through the animated gift manager.
    /// </summary>
    public static RewardWillShow collectRewards(int rewardType, float rewardAmount, int rewardId, bool pNoFX = false
      , Transform eggTransform = null, bool fromMilestone = false, bool useLater = false) {
      GameData gameData = GameData.getInstance();
      ////
      PowerUpGroup pgGroup = gameData.getPowerUpGroup();
      AlliesGroup allyGroup = gameData.getAlliesGroup();
      CurrencyGroup currGroup = gameData.getCurrencyGroup();
      GamePlayGroup gpGroup = gameData.getGamePlayGroup();
      RewardGroup rG = gameData.rewardGroup;

      RewardWillShow result = new RewardWillShow(rewardType, rewardAmount, rewardId, 0, 0);
      switch (rewardType) {
        case REWARD_TYPE.GOLD:
          result.preAmountStr = currGroup.getCurrentGold();

          // rewardAmount times 60 is passed as seconds of offline simulation at the current wave,
          // so an amount of 30 simulates 1800 seconds.
          float time_hours = rewardAmount * 60;
          BigNumberAlpha gold = calcOfflineGold((int)time_hours);
          if (!useLater) {
            if (!pNoFX) {
              GiftsManager.instance.giftGold(gold, eggTransform);
            } else {
              currGroup.addGold(gold);
            }
          }
          result.rewardAmountStr = gold.ToString();
          break;
        case REWARD_TYPE.GEM:
          result.preAmountStr = currGroup.getCurrentGem();
          if (!useLater) {
            if (!pNoFX) {
              GiftsManager.instance.giftGem(BigNumberAlpha.Create((int)rewardAmount), eggTransform);
            } else {
              currGroup.addGem(BigNumberAlpha.Create((int)rewardAmount));
            }
          }
          result.rewardAmountStr = rewardAmount.ToString();
          break;
        case REWARD_TYPE.RUNE:
          result.preAmountStr = currGroup.getCurrentRune().ToString("#");
          if (!useLater) {
            // Milestone runes go to the reward group's saveRune instead of the currency group.
            if (!fromMilestone) {
              if (!pNoFX) {
                GiftsManager.instance.giftRune((int)rewardAmount, eggTransform);
              } else {
                currGroup.addRune((int)rewardAmount);
              }
            } else {
              rG.saveRune((int)rewardAmount);
            }

          }
          result.rewardAmountStr = rewardAmount.ToString();
          break;
        case REWARD_TYPE.ITEM:
          // A random item is drawn here and its id stored in the result, so a deferred grant uses
          // the same item.
          if (rewardId == -1) {
            ItemAtt item1 = getRandomItem();
            if (!useLater) {
              Dictionary<int, List<Vector2>> itemsUlpdated = addItemsToCharacter(new List<Vector2> { new Vector2(item1.id, rewardAmount) });
              if (!pNoFX) {
                MenuUI.instance.showNewItemsNotification(itemsUlpdated, eggTransform);
              }
              result = new RewardWillShow(rewardType, rewardAmount, item1.id, 0, 0);
              // itemDic keeps the per-character map returned by addItemsToCharacter.
              result.itemDic = itemsUlpdated;
            } else {
              result = new RewardWillShow(rewardType, rewardAmount, item1.id, 0, 0);
            }
          } else {
            ItemAtt item2 = gameData.getItemAtt(rewardId);
            if (!useLater) {
              Dictionary<int, List<Vector2>> itemsUlpdated = addItemsToCharacter(new List<Vector2> { new Vector2(item2.id, rewardAmount) });
              if (!pNoFX) {
                MenuUI.instance.showNewItemsNotification(itemsUlpdated, eggTransform);
              }
              result = new RewardWillShow(rewardType, rewardAmount, item2.id, 0, 0);
              result.itemDic = itemsUlpdated;
            } else {
              result = new RewardWillShow(rewardType, rewardAmount, item2.id, 0, 0);
            }
          }

          break;
        case REWARD_TYPE.CHARACTER:
          CharacterData cd0 = null;
          if (rewardId == -1) {
            cd0 = getRandomCharacter(true, true, -1, LOCKED_CHECK_STATUS.ALLOW_COLLECT);
          } else {
            cd0 = allyGroup.getCharacterById(rewardId);
          }
          if (cd0 != null) {
            // Rank and card count before the grant go into the result.
            result.preLevel = cd0.getCurrentRank();
            result.rewardId = cd0.getId();
            result.preAmountStr = cd0.getCardCollected().ToString();
            if (!useLater) {
              if (!pNoFX) {
                // With effects on, the purchase panel and its rewardCharacter call handle the
                // cards; only the pNoFX branch calls collectCard here.
                MenuUI.instance.showPurchaseCharacterPanel(cd0);
                MenuUI.instance.purchaseCharacterPopup.rewardCharacter((int)rewardAmount);
              } else {
                if (cd0 != null) cd0.collectCard((long)rewardAmount);
              }
            }
          }
          break;
        case REWARD_TYPE.CHARACTER_NORMAL:
        case REWARD_TYPE.CHARACTER_RARE:
        case REWARD_TYPE.CHARACTER_EPIC:
          CharacterData cd1 = null;
          int rarity = 0;
          if (rewardType == REWARD_TYPE.CHARACTER_NORMAL) {
            rarity = CHARACTER_RARITY.NORMAL;
          }
          if (rewardType == REWARD_TYPE.CHARACTER_RARE) {
            rarity = CHARACTER_RARITY.RARE;
          }
          if (rewardType == REWARD_TYPE.CHARACTER_EPIC) {
            rarity = CHARACTER_RARITY.EPIC;
          }
          if (rewardId == -1) {
            // A rarity-specific pick comes from the allies group here, while the plain CHARACTER
            // case uses getRandomCharacter over collectable characters.
            cd1 = allyGroup.getRandomCharacter(rarity);
          } else {
            cd1 = allyGroup.getCharacterById(rewardId);
          }
          if (cd1 != null) {
            result.preLevel = cd1.getCurrentRank();
            result.rewardId = cd1.getId();
            result.preAmountStr = cd1.getCardCollected().ToString();
            if (!useLater) {
              if (!pNoFX) {
                MenuUI.instance.showPurchaseCharacterPanel(cd1);
                MenuUI.instance.purchaseCharacterPopup.rewardCharacter((int)rewardAmount);
              } else {
                cd1.collectCard((long)rewardAmount);
              }
            }
          }
          break;
        case REWARD_TYPE.POWER_UP:
          PowerUpData powerUpData = null;

          // With a transform, each of rewardAmount power-ups is used immediately at it, re-picking
          // a random one each time when the id is -1; without a transform the amount goes into
          // stock.
          if ((UnityEngine.Object)eggTransform != null) {
            for (int i = 0; i < rewardAmount; i++) {
              if (rewardId == -1) {
                powerUpData = pgGroup.getRandomPowerUp();
              } else {
                powerUpData = pgGroup.getPowerUpById(rewardId);
              }

              if (powerUpData != null) {
                result.rewardId = powerUpData.getId();
                result.preAmountStr = powerUpData.getQuantityInStock().ToString();
                if (!useLater) {
                  powerUpData.use(0, eggTransform);
                }
              }
            }
            SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
          } else {

            if (rewardId == -1) {
              powerUpData = pgGroup.getRandomPowerUp();
            } else {
              powerUpData = pgGroup.getPowerUpById(rewardId);
            }

            if (powerUpData != null) {
              result.rewardId = powerUpData.getId();
              result.preAmountStr = powerUpData.getQuantityInStock().ToString();
              if (!useLater) {
                powerUpData.addToStock((int)rewardAmount);
              }
            }
          }
          break;
        case REWARD_TYPE.CHEST:
          // An open chest id becomes chest 0.
          rewardId = (rewardId == -1) ? (0) : (rewardId);
          result.rewardId = rewardId;
          result.preAmountStr = rG.getChestQuantity(rewardId).ToString();
          if (!useLater) {
            rG.addChestToStock(rewardId, (int)rewardAmount);
          }
          break;
        case REWARD_TYPE.UNLOCK_CHARACTER:
          CharacterData cd3;
          if (rewardId != -1) {
            cd3 = allyGroup.getCharacterById(rewardId);
          } else {
            cd3 = allyGroup.getRandomLockCharacter();
          }
          result.rewardId = cd3.getId();
          result.rewardAmountStr = "1";
          result.preAmountStr = cd3.getCardCollected().ToString();

          if (!useLater) {
            cd3.unlock();
          }
          break;
        case REWARD_TYPE.COLLECT_CHARACTER:
          CharacterData cd4;
          if (rewardId != -1) {
            cd4 = allyGroup.getCharacterById(rewardId);
          } else {
            cd4 = allyGroup.getRandomInactiveCharacter();
          }
          result.rewardId = cd4.getId();
          result.rewardAmountStr = "1";
          result.preAmountStr = cd4.getCardCollected().ToString();
          if (!useLater) {
            cd4.setCollectable(true);
          }
          break;
        case REWARD_TYPE.AUTO_SKILL:
          // AUTO_SKILL amounts are minutes: the power-up gets rewardAmount * 60 seconds, and an
          // open id means the speed-up power-up.
          rewardId = (rewardId == -1) ? (PowerUpGroup.ID_SPEED_UP) : (rewardId);
          result.rewardId = rewardId;
          int timeConsum = (int)rewardAmount * 60;
          result.rewardAmountStr = timeConsum.ToString();//60sec = 1min
          if (!useLater) {
            pgGroup.onPowerUpUse(rewardId, (int)rewardAmount * 60, eggTransform);
          }
          break;
        case REWARD_TYPE.SPIN_TURN:
          if (!useLater) {
            rG.addSpinToStock((int)rewardAmount);
          }
          break;
        case REWARD_TYPE.AUTO_FARM:
          result.preAmountStr = currGroup.getCurrentGold();
          int cWave = gpGroup.getCurrentWave();
          BigNumberAlpha offlinegold = LogicGeneral.calcGoldOfWave(cWave);
          // AUTO_FARM pays the current wave's bounty sum times rewardAmount, so 2.5 pays two and a
          // half waves' worth.
          BigNumberAlpha realgold = offlinegold * (float)rewardAmount;
          result.rewardAmountStr = realgold.ToString();
          if (!useLater) {
            GiftsManager.instance.giftGold(realgold, eggTransform);
          }
          break;
        case REWARD_TYPE.SILO:
          result.preAmountStr = gpGroup.getSiloLevel().ToString();
          if (!useLater) {
            gpGroup.upgradeSilo((int)rewardAmount);
          }
          break;
        case REWARD_TYPE.UNLOCK_MODE:
          // Boss modes are only unlocked for a concrete id.
          if (rewardId != -1 && !useLater) {
            gameData.getBossFightManager().unlockBoss(rewardId);
          }
          break;
        case REWARD_TYPE.PLUS_SLOT:
          if (!useLater) {
            for (int i = 0; i < rewardAmount; i++) {
              gameData.getArtifactGroup().addNewSlot(true);
            }
          }
          break;
        case REWARD_TYPE.TICKET:
          // Ticket id 1 goes to the ticket group and id 2 to the online event's ticket counter;
          // other ids do nothing.
          if (rewardId == 1) {

            TicketGroup ticketGroup = gameData.getTicketGroup();
            result.preAmountStr = ticketGroup.getTotalTickets().ToString();

            if (!useLater) {
              ticketGroup.addTicket((int)rewardAmount);
            }
          } else if (rewardId == 2) {
            OnlineEventGroup onlineEG = gameData.onlineEventGroup;
            if (!useLater) {
              onlineEG.wbEventTicket.add((int)rewardAmount);
            }
          }

          break;
        case REWARD_TYPE.CRYSTAL:
          result.preAmountStr = currGroup.getCurrentCrystal();
          if (!useLater) {
            if (!pNoFX) {
              GiftsManager.instance.giftCrystal((int)rewardAmount, eggTransform);
            } else {
              currGroup.addCrystal(BigNumberAlpha.Create((int)rewardAmount));
            }
          }
          result.rewardAmountStr = rewardAmount.ToString();
          break;
        case REWARD_TYPE.QUICK_ASCENSION:
          if (!useLater) {
            gpGroup.unlockPrestigeCostOption();
          }
          break;
        case REWARD_TYPE.MYTH_ARTIFACT:
          if (!useLater) {
            gameData.getArtifactGroup().unlockMythArtifact(rewardId);
          }
          break;
        case REWARD_TYPE.SKIP_STAGE:
          if (!useLater) {
            gameData.getGamePlayGroup().unlockSkipStages();
          }
          break;
        case REWARD_TYPE.SKIN:
          // Skins are unlocked and equipped at once; an unknown id is ignored.
          if (!useLater) {
            var skinData = gameData.skinsGroup.GetSkin(rewardId);
            if (skinData != null) {
              skinData.Unlock();
              skinData.Equip();
            }
          }
          break;
      }

      return result;
    }

    /// <summary>
    /// Grants a reward resolved earlier by collectRewards with useLater, using its stored id and
    /// amounts without rolling again. Gold, gems and farm gold are parsed from rewardAmountStr, so
    /// the preview must have set it; other kinds use rewardAmount.
    /// </summary>
    public static void collectRewards(RewardWillShow rewardInfo, bool pNoFX, Transform eggTransform = null, bool fromMilestone = false) {
      GameData gameData = GameData.getInstance();
      ////
      PowerUpGroup pgGroup = gameData.getPowerUpGroup();
      AlliesGroup allyGroup = gameData.getAlliesGroup();
      CurrencyGroup currGroup = gameData.getCurrencyGroup();
      GamePlayGroup gpGroup = gameData.getGamePlayGroup();
      RewardGroup rG = gameData.rewardGroup;

      switch (rewardInfo.rewardType) {
        case REWARD_TYPE.GOLD:
          BigNumberAlpha gold = new BigNumberAlpha(rewardInfo.rewardAmountStr);
          if (!pNoFX) {
            GiftsManager.instance.giftGold(gold, eggTransform);
          } else {
            currGroup.addGold(gold);
          }
          break;
        case REWARD_TYPE.GEM:
          BigNumberAlpha gem = new BigNumberAlpha(rewardInfo.rewardAmountStr);
          if (!pNoFX) {
            GiftsManager.instance.giftGem(gem, eggTransform);
          } else {
            currGroup.addGem(gem);
          }
          break;
        case REWARD_TYPE.RUNE:
          if (!fromMilestone) {
            if (!pNoFX) {
              GiftsManager.instance.giftRune((int)rewardInfo.rewardAmount, eggTransform);
            } else {
              currGroup.addRune((int)rewardInfo.rewardAmount);
            }
          } else {
            rG.saveRune((int)rewardInfo.rewardAmount);
          }
          break;
        case REWARD_TYPE.ITEM:
          ItemAtt item = gameData.getItemAtt(rewardInfo.rewardId);
          if (item != null) {
            Dictionary<int, List<Vector2>> itemsUlpdated = addItemsToCharacter(new List<Vector2> { new Vector2(item.id, rewardInfo.rewardAmount) });
            if (!pNoFX) {
              MenuUI.instance.showNewItemsNotification(itemsUlpdated, eggTransform);
            }
          }
          break;
        case REWARD_TYPE.CHARACTER:
        case REWARD_TYPE.CHARACTER_NORMAL:
        case REWARD_TYPE.CHARACTER_RARE:
        case REWARD_TYPE.CHARACTER_EPIC:
          // Every character kind relies on the id fixed at preview time.
          CharacterData cd1 = allyGroup.getCharacterById(rewardInfo.rewardId);
          if (cd1 != null) {
            if (!pNoFX) {
              MenuUI.instance.showPurchaseCharacterPanel(cd1);
              MenuUI.instance.purchaseCharacterPopup.rewardCharacter((int)rewardInfo.rewardAmount);
            } else {
              if (cd1 != null) cd1.collectCard((long)rewardInfo.rewardAmount);
            }
          }
          break;
        case REWARD_TYPE.POWER_UP:
          // Power-ups follow the same split as the granting overload: immediate use at the
          // transform, or stock.
          if ((UnityEngine.Object)eggTransform != null) {
            for (int i = 0; i < rewardInfo.rewardAmount; i++) {
              PowerUpData powerUpData = pgGroup.getPowerUpById(rewardInfo.rewardId);
              if (powerUpData != null) {
                powerUpData.use(0, eggTransform);
              }
            }
            SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
          } else {
            PowerUpData powerUpData = pgGroup.getPowerUpById(rewardInfo.rewardId);
            if (powerUpData != null) {
              powerUpData.addToStock((int)rewardInfo.rewardAmount);
            }
          }

          break;
        case REWARD_TYPE.CHEST:
          rG.addChestToStock(rewardInfo.rewardId, (int)rewardInfo.rewardAmount);
          break;
        case REWARD_TYPE.UNLOCK_CHARACTER:
          CharacterData cd2 = allyGroup.getCharacterById(rewardInfo.rewardId);
          if (cd2 != null) {
            cd2.unlock();
          }
          break;
        case REWARD_TYPE.COLLECT_CHARACTER:
          CharacterData cd3 = allyGroup.getCharacterById(rewardInfo.rewardId);
          if (cd3 != null) {
            cd3.setCollectable(true);
          }
          break;
        case REWARD_TYPE.AUTO_SKILL:
          pgGroup.onPowerUpUse(rewardInfo.rewardId, (int)rewardInfo.rewardAmount * 60, eggTransform);
          break;
        case REWARD_TYPE.SPIN_TURN:
          rG.addSpinToStock((int)rewardInfo.rewardAmount);
          break;
        case REWARD_TYPE.AUTO_FARM:
          GiftsManager.instance.giftGold(new BigNumberAlpha(rewardInfo.rewardAmountStr), eggTransform);
          break;
        case REWARD_TYPE.SILO:
          gpGroup.upgradeSilo((int)rewardInfo.rewardAmount);
          break;
        case REWARD_TYPE.UNLOCK_MODE:
          gameData.getBossFightManager().unlockBoss(rewardInfo.rewardId);
          break;
        case REWARD_TYPE.PLUS_SLOT:
          for (int i = 0; i < rewardInfo.rewardAmount; i++) {
            gameData.getArtifactGroup().addNewSlot(true);
          }
          break;
        case REWARD_TYPE.TICKET:
          if (rewardInfo.rewardId == 1) {
            TicketGroup ticketGroup = gameData.getTicketGroup();
            ticketGroup.addTicket((int)rewardInfo.rewardAmount);
          } else if (rewardInfo.rewardId == 2) {
            OnlineEventGroup onlineEG = gameData.onlineEventGroup;
            onlineEG.wbEventTicket.add((int)rewardInfo.rewardAmount);
          }
          break;
        case REWARD_TYPE.CRYSTAL:
          if (!pNoFX) {
            GiftsManager.instance.giftCrystal((int)rewardInfo.rewardAmount, eggTransform);
          } else {
            currGroup.addCrystal(BigNumberAlpha.Create((int)rewardInfo.rewardAmount));
          }
          break;
        case REWARD_TYPE.QUICK_ASCENSION:
          gpGroup.unlockPrestigeCostOption();
          break;
        case REWARD_TYPE.MYTH_ARTIFACT:
          gameData.getArtifactGroup().unlockMythArtifact(rewardInfo.rewardId);
          break;
        case REWARD_TYPE.SKIP_STAGE:
          gameData.getGamePlayGroup().unlockSkipStages();
          break;
        case REWARD_TYPE.SKIN:
          var skinData = gameData.skinsGroup.GetSkin(rewardInfo.rewardId);
          if (skinData != null) {
            skinData.Unlock();
            skinData.Equip();
          }
          break;
      }
    }

    /// <summary>
    /// Items and characters take the effect path (pNoFX false), so their panels or notifications
    /// show; every other kind is granted directly.
    /// </summary>
    public static RewardWillShow collectRewardsFixedFX(int rewardType, float rewardAmount, int rewardId = -1, bool pFromMilestone = false) {
      switch (rewardType) {
        case REWARD_TYPE.ITEM:
        case REWARD_TYPE.CHARACTER_NORMAL:
        case REWARD_TYPE.CHARACTER_RARE:
        case REWARD_TYPE.CHARACTER_EPIC:
        case REWARD_TYPE.CHARACTER:
          return collectRewards(rewardType, rewardAmount, rewardId, false);
        default:
          return collectRewards(rewardType, rewardAmount, rewardId, true);
      }
    }

    /// <summary>
    /// Creates the unit aa (10E15) val.
    /// </summary>
    /// <returns>The unit aa.</returns>
    /// <param name="numberOf_aa">Number of aa value.</param>
    public static BigNumberAlpha CreateUnit_AA(int numberOf_aa) {
      // 10^15 times the count; its 16 digits are what formatUnit labels "AA", so 3 shows as 3AA.
      return BigNumberAlpha.Ten.Pow(15) * numberOf_aa;
    }

    /// <summary>
    /// Creates the big_bb (10E18) val.
    /// </summary>
    /// <returns>The big_bb.</returns>
    /// <param name="numberOf_bb">Number of aa/bb value.</param>
    public static BigNumberAlpha createBig_bb(int numberOf_bb) {
      // 10^18 times the count, which formatUnit labels "BB".
      return BigNumberAlpha.Ten.Pow(18) * numberOf_bb;
    }

    /// <summary>
    /// Adds pQuantity of one random item and always shows the notification.
    /// </summary>
    public static void dropItems(int pQuantity) {
      ItemAtt item = getRandomItem();
      Dictionary<int, List<Vector2>> itemsUlpdated = addItemsToCharacter(new List<Vector2> { new Vector2(item.id, (float)pQuantity) }); //with all new items
      MenuUI.instance.showNewItemsNotification(itemsUlpdated, null);
    }

    /// <summary>
    /// Pays the current wave's bounty sum straight into the currency group, without effects, and
    /// returns it.
    /// </summary>
    public static BigNumberAlpha addGoldOfCurrentWave() {
      GameData gameData = GameData.getInstance();
      CurrencyGroup cgroup = gameData.getCurrencyGroup();
      BigNumberAlpha goldVal = calcGoldOfWave(gameData.getGamePlayGroup().getCurrentWave());
      cgroup.addGold(goldVal);

      return goldVal;
    }

    public static Sprite getRewardIcon(int rewardyType, int rewardId = -1) {
      // Any exception during lookup, and any case that finds no sprite, falls back to the common
      // "square32" icon.
      try {
        GameData gameData = GameData.getInstance();
        AlliesGroup allyGroup = gameData.getAlliesGroup();
        Sprite getIc = null;
        switch (rewardyType) {
          case REWARD_TYPE.GEM:
            getIc = SpritesCollection.instance.GetRewardIcon("iconGemBig");
            break;
          case REWARD_TYPE.GOLD_FIXED:
          case REWARD_TYPE.GOLD:
          case REWARD_TYPE.AUTO_FARM:
            getIc = SpritesCollection.instance.GetRewardIcon("iconGoldBig");
            break;
          case REWARD_TYPE.RUNE:
            getIc = SpritesCollection.instance.GetRewardIcon("iconFood");
            break;
          case REWARD_TYPE.CHEST:
            // Chest ids 0, 1 and 2 have their own icons; any other id reuses the first.
            if (rewardId == 0) {
              getIc = SpritesCollection.instance.GetRewardIcon("iconChestWooden");
            } else if (rewardId == 1) {
              getIc = SpritesCollection.instance.GetRewardIcon("iconChestSilver");
            } else if (rewardId == 2) {
              getIc = SpritesCollection.instance.GetRewardIcon("iconChestGolden");
            } else {
              getIc = SpritesCollection.instance.GetRewardIcon("iconChestWooden");
            }
            break;
          case REWARD_TYPE.ITEM: // "Item"
            if (rewardId == -1) {
              getIc = SpritesCollection.instance.GetRewardIcon("reward_item");
            } else {
              ItemAtt item = gameData.getItemAtt(rewardId);
              if (item != null) {
                getIc = item.getIcon();
              }
            }
            break;
          case REWARD_TYPE.CHARACTER_NORMAL:
          case REWARD_TYPE.CHARACTER_RARE:
          case REWARD_TYPE.CHARACTER_EPIC:
          case REWARD_TYPE.CHARACTER:
          case REWARD_TYPE.UNLOCK_CHARACTER:
            if (rewardId == -1) {
              if (rewardyType == REWARD_TYPE.CHARACTER_NORMAL) {
                getIc = SpritesCollection.instance.GetRewardIcon("reward_normal_card");
              } else if (rewardyType == REWARD_TYPE.CHARACTER_RARE) {
                getIc = SpritesCollection.instance.GetRewardIcon("reward_rare_card");
              } else if (rewardyType == REWARD_TYPE.CHARACTER_EPIC) {
                getIc = SpritesCollection.instance.GetRewardIcon("reward_epic_card");
              } else {
                Debug.Log("this type does not have icon yet!");
              }
            } else {
              CharacterData characterData = allyGroup.getCharacterById(rewardId);
              if (characterData != null) {
                getIc = characterData.getUnlockedIcon();
              }
            }
            break;
          case REWARD_TYPE.COLLECT_CHARACTER:
            if (rewardId == -1) {
              Debug.Log("this type does not have icon yet!");
            } else {
              CharacterData characterData = allyGroup.getCharacterById(rewardId);
              if (characterData != null) {
                getIc = characterData.getUnlockedIcon();
              }
            }
            break;
          case REWARD_TYPE.POWER_UP:
            if (rewardId == -1) {
              Debug.Log("this type does not have icon yet!");
            } else {
              PowerUpGroup pug = gameData.getPowerUpGroup();
              PowerUpData powerUpData = pug.getPowerUpById(rewardId);
              if (powerUpData != null) {
                getIc = powerUpData.getIcon();
              }
            }
            break;
          case REWARD_TYPE.SPIN_TURN:
            getIc = SpritesCollection.instance.GetRewardIcon("iconLuckySpin");
            break;
          case REWARD_TYPE.AUTO_SKILL:
            // The id checks are separate ifs, so an id that matches none leaves the icon null and
            // the fallback applies.
            if (rewardId == PowerUpGroup.ID_AUTO_SKILL) {
              getIc = SpritesCollection.instance.GetRewardIcon("auto_skill");
            }
            if (rewardId == PowerUpGroup.ID_STRENGTH) {
              getIc = SpritesCollection.instance.GetRewardIcon("strength");
            }
            if (rewardId == PowerUpGroup.ID_OFFLINE_GOLD) {
              getIc = SpritesCollection.instance.GetRewardIcon("offline_gold");
            }
            if (rewardId == PowerUpGroup.ID_SPEED_UP) {
              getIc = SpritesCollection.instance.GetRewardIcon("speed_up");
            }
            break;
          case REWARD_TYPE.SILO:
            getIc = SpritesCollection.instance.GetCommonIcon("iconPiggyBank");
            break;
          case REWARD_TYPE.UNLOCK_MODE:
            getIc = SpritesCollection.instance.GetRewardIcon("iconUnlockBossMode");
            break;
          case REWARD_TYPE.PLUS_SLOT:
            getIc = SpritesCollection.instance.GetRewardIcon("iconPlusSlot");
            break;
          case REWARD_TYPE.TICKET:
            if (rewardId == 1) {
              getIc = SpritesCollection.instance.GetRewardIcon("iconTicketBig1");
            } else if (rewardId == 2) {
              getIc = SpritesCollection.instance.GetRewardIcon("iconTicketMed");
            }
            break;
          case REWARD_TYPE.CRYSTAL:
            getIc = SpritesCollection.instance.GetRewardIcon("iconEmerald");
            break;
          case REWARD_TYPE.QUICK_ASCENSION:
            getIc = SpritesCollection.instance.GetRewardIcon("iconQuickAscension");
            break;
          case REWARD_TYPE.MYTH_ARTIFACT:
            getIc = SpritesCollection.instance.GetArtifactRarityBgIcon(ARTIFACT_RARITY.MYTH);
            break;
          case REWARD_TYPE.SKIP_STAGE:
            getIc = SpritesCollection.instance.GetRewardIcon("icon_OfflineRun");
            break;
          case REWARD_TYPE.SKIN:
            var skinData = gameData.skinsGroup.GetSkin(rewardId);
            if (skinData != null) {
              getIc = skinData.GetSkinIcon();
            }
            break;
        }

        if (getIc == null) {
          getIc = SpritesCollection.instance.GetCommonIcon("square32");
        }
        return getIc;
      } catch {
        return SpritesCollection.instance.GetCommonIcon("square32");
      }
    }

    #endregion

    #region UTIL functions

    /// <summary>
    /// Plain data row produced by createRewardSet: the chest it came from, the reward kind, the
    /// rolled amount and the resolved id.
    /// </summary>
    public class RewardOfChest {
      public int chestType;
      public int rewardType;
      public float rewardAmount;
      public int rewardId;
    }

    /// <summary>
    /// Returns (stage value, ultrDPS) from the highest unit level and the allies' base damage and
    /// defence artifact bonuses, with the stage value never above three quarters of the current
    /// stage.
    /// </summary>
    public static Vector2 calcResetPoint() {
      var alls = GameData.getInstance().getAlliesGroup();

      //------- Rewrite on reset func for new rune
      int maxLvl = -1;
      for (int i = 0, imax = alls.getTotalUnit(); i < imax; i++) {
        var lv = alls.getUnitByIndex(i).getLevel();
        if (maxLvl < lv) {
          maxLvl = lv;
        }
      }

      var artSpot = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus();
      var atkPower = artSpot.getAttribute(BuffData.ID_BASE_DAMAGE); var defPower = artSpot.getAttribute(BuffData.ID_BASE_DENFENCE);
      // min(50, 50 + 5 * maxLvl / 100) is 50 for any level of 0 or more, so ultrDPS is half the
      // top level: 200 gives 100.
      var ultrDPS = MathUtils.min(50, 50 + (5 * maxLvl) / 100) * maxLvl / 100;
      // Example: level 200 and no artifact bonus make the log term log10(1) = 0, so the value is
      // 100 * 0.17609... / 0.13779... ≈ 127.8; at current stage 100 the cap of 75 wins.
      double stageValuede = (ultrDPS * 0.17609125905 + System.Math.Log10(((100 + atkPower) * (100 + defPower)) / 10000)) / 0.13779941504;
      stageValuede = System.Math.Min(0.75f * GameManager.instance.currentStage, stageValuede);

      // The stage value is truncated to a whole number before it is stored as a float.
      return new Vector2((float)(int)(stageValuede), ultrDPS);
    }
    #endregion

  }
}
