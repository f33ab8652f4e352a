/*
 * Tracks which cross-promoted apps have already paid out their gem reward, keeping one saved state
 * value per app in list order.
 */
using System.Collections.Generic;
using ralderix;
using IdleDefense;

public class CrossPromoteGroup : DataGroup
{
	private IntArrayString mRewardState;
	private List<CrossPromoteApp> mPromoteApps;

	public CrossPromoteGroup (int pId):base(pId){
		mRewardState = this.addData<IntArrayString> (IntArrayString.create(0, 0));
		mPromoteApps = new List<CrossPromoteApp> ();
		// An app's position in this list is its index in mRewardState, so the order decides which
		// saved state belongs to which app.
		mPromoteApps.Add(new CrossPromoteApp(0, "com.ralderix.game.zombie3", 25, "iconCrossGame2"));
		mPromoteApps.Add(new CrossPromoteApp(1, "com.brirezo.heroesinfinity", 25, "iconCorssGame1"));
	}

	public CrossPromoteApp getCrossPromoteApp(){
		for (int i = 0; i < mPromoteApps.Count; i++) {
			// Returns the first app whose saved state is 0 or less, or null once all have been
			// rewarded.
			if (mRewardState.getValueAt (i) <= 0) {
				return mPromoteApps [i];
			}
		}
		return null;
	}

	public void acquireReward(CrossPromoteApp pApp){
		for (int i = 0; i < mPromoteApps.Count; i++) {
			// Apps are matched by reference, so only instances from this list are recognised. The
			// state is saved at once.
			if (mPromoteApps[i] == pApp) {
				mRewardState.setValueAt (i, 1);
				mRewardState.save ();
				break;
			}
		}
	}

	public bool isRewardAcquired(CrossPromoteApp pApp){
		for (int i = 0; i < mPromoteApps.Count; i++) {
			if (mPromoteApps[i] == pApp) {
				return mRewardState.getValueAt (i) > 0;
			}
		}
		return false;
	}
}

public class CrossPromoteApp{
	public int id;
	public string package;
	public int gemReward;
	public string icon;

	public CrossPromoteApp(int pId, string pPackage, int pGemReward, string pIcon){
		id = pId;
		package = pPackage;
		gemReward = pGemReward;
		icon = pIcon;
	}
}
