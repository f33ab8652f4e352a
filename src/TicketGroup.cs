/*
 * Keeps a capped ticket count that refills over time. Using a ticket starts a 7200-second
 * countdown. When the countdown finishes, the elapsed periods are added as tickets up to the cap
 * of 5, and the countdown restarts while the count is still below the cap.
 */
using System.Collections.Generic;
using ralderix;
using UnityEngine;

namespace IdleDefense {
    public class TicketGroup : DataGroup {
        const int ID_TICKET_QUANTITY = 0;
        const int ID_TICKET_TIMER = 1;
        private IntegerData mTicketQuantity;
        private TimerTask mTicketCountdown;

        public TicketGroup(int pId) : base(pId) {
			int secondPerTicket = 7200;
			// A new count starts at the cap of 5.
			mTicketQuantity = addData<IntegerData>(IntegerData.create(ID_TICKET_QUANTITY, getMaxTicket()));

			mTicketCountdown = addData<TimerTask>(new TimerTask(
				ID_TICKET_TIMER, RGame.getInstance().getTimerTaskManager(), false));
            mTicketCountdown.setTaskFinishListener((task, secondsRemain) => {

				// Utils.calcModSeconds returns a Key that is added as whole tickets and a Value
				// used as the next countdown; a non-positive Value restarts a full 7200 seconds.
				// Example: at 3 tickets with a Key of 1, the count becomes 4, which is still below
				// 5, so the timer runs again.
				KeyValuePair<int, long> kv = Utils.calcModSeconds(secondPerTicket, secondsRemain);
				int iHour = kv.Key;
				long lRemain = kv.Value;
				int newTotal = getTotalTickets() + iHour;
                if (newTotal > getMaxTicket()) {
                    newTotal = getMaxTicket();
                }

                mTicketQuantity.setValue(newTotal);

                bool needMore = newTotal < getMaxTicket();
                if (needMore) {
					mTicketCountdown.start(lRemain <= 0 ? secondPerTicket : lRemain);
                }
            });
        }

        public int getTotalTickets() {
            return mTicketQuantity.getValue();
        }

        public long getTicketCooldownSeconds()
        {            
            return mTicketCountdown.getRemainSeconds();
        }

        public int getMaxTicket() {
			return 5;
        }

        public bool isMaxTicket() {
            return getTotalTickets() >= getMaxTicket();
        }

        public bool useTicket() {
            if (canUseTicket()) {
                mTicketQuantity.addValue(-1);
                if (getTotalTickets() < getMaxTicket()) {

                    // A countdown that is already running is left alone, so progress toward the
                    // next ticket is kept.
                    if (!mTicketCountdown.isRunning()) {
						mTicketCountdown.start(7200);
                    }
                }
                return true;
            }
            return false;
        }

        public bool canUseTicket() {
            return getTotalTickets() > 0;
        }

        /// <summary>
        /// Adds the quantity and then clamps to the cap; the countdown is not touched.
        /// </summary>
        public void addTicket(int pQuantity) {
            mTicketQuantity.addValue(pQuantity);
            if (mTicketQuantity.getValue() > getMaxTicket()) {
                mTicketQuantity.setValue(getMaxTicket());
            }
        }

        public void fillMax() {
            // Stops the countdown, since a full count needs no refill.
            mTicketCountdown.stop();
            mTicketQuantity.setValue(getMaxTicket());
        }
    }
}
