/*
 * Offers to refill tickets to their maximum at 10 gems per missing ticket. While the panel is
 * enabled, a coroutine checks once a second: it refreshes the price when the missing count changes
 * and hides the popup once the ticket cooldown reaches zero. setData supplies the ticket group and
 * completion callback and switches these updates on.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	public class PayGemPopup : BasePanel
	{
		[SerializeField]
		Text mTxtGemQuantity;
		[SerializeField]
		Text mTxtDescription;
		[SerializeField]
		Button mBtnPurchase;

		private TicketGroup mTicketGroup;
		private System.Action mPurchaseCompleted;
		private bool mUpdateTicketCooldown;
		private int mLastCanBuyTicket;

		private WaitForSeconds mUpdateDelay = new WaitForSeconds(1f);

		public void setData(TicketGroup pTicketGroup, System.Action pPurchaseCompleted)
		{
			mTicketGroup = pTicketGroup;
			// Missing tickets times 10: a maximum of 5 with 2 held leaves 3 missing, which costs
			// 30 gems.
			mLastCanBuyTicket = mTicketGroup.getMaxTicket() - mTicketGroup.getTotalTickets();
			int gemNeeded = mLastCanBuyTicket * 10;
			mTxtGemQuantity.text = gemNeeded.ToString();
			mTxtDescription.text = ralderix.Utils.formatString(Lang.get(469), gemNeeded);
			mPurchaseCompleted = pPurchaseCompleted;
			mUpdateTicketCooldown = true;
		}

		protected void Start()
		{
			mBtnPurchase.onClick.AddListener(() =>
			{
				// The cost is recomputed at click time because the ticket count may have changed
				// since the text was set; with none missing, the click does nothing.
				int maxTicket = mTicketGroup.getMaxTicket() - mTicketGroup.getTotalTickets();
				if (maxTicket > 0)
				{
					int needGems = maxTicket * 10;
					// The result of payGem gates the rest: only on success are the tickets filled,
					// the panel hidden and the callback run.
					if (needGems > 0 && GameData.getInstance().getCurrencyGroup().payGem(BigNumberAlpha.Create(needGems)))
					{
						mTicketGroup.fillMax();
						hidePanel();
						if (mPurchaseCompleted != null)
						{
							mPurchaseCompleted();
						}
					}
				}
			});
		}

		System.Collections.IEnumerator iEUpdateTimer()
		{
			while (true)
			{
				updateTimerHelper();
				yield return mUpdateDelay;
			}
		}

		void updateTimerHelper()
		{
			if (mUpdateTicketCooldown && mTicketGroup != null)
			{
				long timeSeconds = mTicketGroup.getTicketCooldownSeconds();
				int maxTicket = mTicketGroup.getMaxTicket() - mTicketGroup.getTotalTickets();

				if (maxTicket != mLastCanBuyTicket)
				{
					mLastCanBuyTicket = maxTicket;
					int gemNeeded = mLastCanBuyTicket * 10;
					mTxtGemQuantity.text = gemNeeded.ToString();
					mTxtDescription.text = ralderix.Utils.formatString(Lang.get(469), gemNeeded);
				}

				// A cooldown at or below zero stops the updates and closes the popup.
				if (timeSeconds <= 0)
				{
					mUpdateTicketCooldown = false;
					hidePanel();
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			StartCoroutine(iEUpdateTimer());
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Clears the flag and stops the coroutine. A later OnEnable starts a new coroutine,
			// but it does nothing until setData sets the flag again.
			mUpdateTicketCooldown = false;
			StopAllCoroutines();
		}
	}
}
