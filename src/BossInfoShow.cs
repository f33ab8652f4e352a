/*
 * A base component for one boss card. Start wires the fight button to an overridable handler that
 * does nothing here. setData stores the fight info and fills in the type label and icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	public class BossInfoShow : MonoBehaviour
	{
		[Header("Info")]
		[SerializeField]
		protected Text mTxtBossType;

		[SerializeField]
		protected Image mImgBossIcon;

		[SerializeField]
		protected Text mTxtName;

		[SerializeField]
		protected Text mTxtTimer;

		[SerializeField]
		protected Button mBtnFight;

		[SerializeField]
		protected Button mBtnFightDisable;

		[SerializeField]
		protected Text mTxtTicketTimer;

		[SerializeField]
		protected Text mTxtTicketQuantity;

		[SerializeField]
		protected RectTransform mProgressPointer;

		[SerializeField]
		protected Image mImgProgressValueBar;

		[SerializeField]
		protected Text mTxtLockCondition;

		protected BossFightInfo mBossInfo;

		protected virtual void Start()
		{
			mBtnFight.onClick.AddListener(btnFight_Pressed);
		}

		/// <summary>
		/// Empty hook; overriding types supply the fight action triggered by the listener added in
		/// Start.
		/// </summary>
		protected virtual void btnFight_Pressed()
		{
		}

		public Button getFightButton()
		{
			return mBtnFight;
		}

		/// <summary>
		/// Keeps the info in mBossInfo for later use. Only ids 0 and 1 set an icon; any other id
		/// keeps whatever sprite the image already had.
		/// </summary>
		public void setData(BossFightInfo pBossData)
		{
			mBossInfo = pBossData;
			if (mBossInfo.getCharacterData().isWorldBoss())
			{
				mTxtBossType.text = "WORLD BOSS";
			}
			else
			{
				mTxtBossType.text = "SOLO BOSS";
			}
			if (mBossInfo.getId() == 0)
			{
				mImgBossIcon.sprite = SpritesCollection.instance.GetCommonIcon("boss1Avatar");
			}
			else if (mBossInfo.getId() == 1)
			{
				mImgBossIcon.sprite = SpritesCollection.instance.GetCommonIcon("boss2Avatar");
			}
		}
	}
}
