/*
 * Regenerates world boss tickets over time up to five, one per 7200 seconds, from a persisted
 * count and a last-regeneration time stored as a string. regen works out how many whole cooldowns
 * have passed since that time and adds them. It then moves the stored time back by the leftover
 * seconds and starts a countdown that adds one ticket and calls regen again. use and add restart
 * the cycle when the stock leaves or reaches the maximum. Timestamps come from the server clock,
 * and the methods that read now.Value need it to be available.
 */
using System;
using ralderix;
using UnityEngine;
using Utilities.Common;

namespace IdleDefense
{
    public class OnlineEventTicketGroup : DataGroup
    {
        private const int MAX_TICKET = 5;
        private const int TICKET_COOLDOWN = 7200; //In Seconds

        private IntegerData mQuantity;
        private StringData mLastTimeRegenTicket;
        private WaitUtil.CountdownEvent mUpdateTicket;
        private DateTime? now => RServer.getCurrentTime();

        public OnlineEventTicketGroup(int pId) : base(pId)
        {
            mQuantity = this.addData(IntegerData.create(0, 0));
            // The default stamp reads back as DateTime.MinValue, which regen treats as never
            // regenerated and answers with a full stock.
            mLastTimeRegenTicket = this.addData(StringData.create(1, DateTime.MinValue.ToString()));
        }


        public int quantity => mQuantity.getValue();

        public DateTime lastTimeRegenTicket
        {
            get
            {
                var lastTime = mLastTimeRegenTicket.getValue();
                var dateTime = DateTime.MinValue;
                // A failed parse also yields MinValue, because TryParse sets its out value to the
                // default DateTime.
                if (DateTime.TryParse(lastTime, out dateTime))
                {
                    return dateTime;
                }

                return dateTime;
            }
        }

        /// <summary>
        /// Returns the full cooldown until a countdown has been created, then that countdown's
        /// remaining time.
        /// </summary>
        public float cooldown => mUpdateTicket == null ? TICKET_COOLDOWN : mUpdateTicket.remain;

        public bool isMax => quantity >= MAX_TICKET;


        public void regen(float additonalOffset = 0)
        {
            if (quantity < MAX_TICKET)
            {
                float remainOffset = 0;
                int ticketGained;
                if (lastTimeRegenTicket == DateTime.MinValue)
                {
                    // With no previous stamp the maximum is granted, and add caps the count at
                    // five.
                    ticketGained = MAX_TICKET;
                }
                else
                {
                    // For example, with 2 tickets and 16000 seconds elapsed, ticketGained is
                    // floor(16000 / 7200) = 2 and remainOffset is 1600 plus any offset passed in.
                    var offsetTimeInSec = (now.Value - lastTimeRegenTicket).TotalSeconds;
                    ticketGained = Mathf.FloorToInt((float)(offsetTimeInSec / TICKET_COOLDOWN));
                    remainOffset = (float)(offsetTimeInSec % TICKET_COOLDOWN) + additonalOffset;
                }
                
                // add restamps the time and runs a nested regen that starts a full countdown. The
                // steps below then move the stamp back by remainOffset and restart the countdown
                // with the shorter wait, 7200 - 1600 = 5600 seconds in the example.
                add(ticketGained);
                if (ticketGained > 0 && quantity < MAX_TICKET)
                {
                    mLastTimeRegenTicket.setValue(now.Value.AddSeconds(-remainOffset).ToString());
                }

                if (quantity < MAX_TICKET)
                {
                    if (mUpdateTicket == null)
                    {
                        mUpdateTicket = new WaitUtil.CountdownEvent();
                    }

                    mUpdateTicket.Restart();
                    // The countdown id is derived from this group's id, so add can cancel it with
                    // RemoveTimeAction.
                    mUpdateTicket.id = 2003 + this.getId();
                    mUpdateTicket.waitTime = TICKET_COOLDOWN - remainOffset;
                    mUpdateTicket.unscaledTime = true;
                    // Each tick adds one ticket, capped at five, and stamps the time. It then
                    // calls regen with the offset the countdown passes, and that offset shortens
                    // the next wait.
                    mUpdateTicket.doSomething = (elapsedOffset) =>
                    {
                        if (quantity + 1 > MAX_TICKET)
                        {
                            mQuantity.setValue(MAX_TICKET);
                        }
                        else
                        {
                            mQuantity.addValue(1);
                        }

                        mLastTimeRegenTicket.setValue(now.Value.ToString());
                        regen(elapsedOffset);
                    };
                    WaitUtil.Start(mUpdateTicket);
                }
                else
                {
                    mLastTimeRegenTicket.setValue(now.Value.ToString());
                }
            }
            else
            {
                mLastTimeRegenTicket.setValue(now.Value.ToString());
            }
        }

        public void use(int pQuantity)
        {
            // Leaving a full stock stamps the time first, so the first new ticket comes one full
            // cooldown after use. Below the maximum, the running countdown is left as it is.
            if (quantity == MAX_TICKET)
            {
                mLastTimeRegenTicket.setValue(now.Value.ToString());
                mQuantity.addValue(-pQuantity);
                regen();
            }
            else
            {
                mQuantity.addValue(-pQuantity);
            }

            Debug.Log(mQuantity);
        }


        public void refresh()
        {
            // Sets the maximum directly, without touching the stamp or the countdown.
            mQuantity.setValue(MAX_TICKET);
        }

        public void add(int pAmount)
        {
            // Zero or negative amounts do nothing.
            if (pAmount > 0)
            {
                // Reaching the maximum cancels any running countdown. Below it, the stamp is reset
                // to now and regen restarts the cycle.
                if (quantity + pAmount >= MAX_TICKET)
                {
                    mQuantity.setValue(MAX_TICKET);
                    if (mUpdateTicket != null)
                    {
                        WaitUtil.RemoveTimeAction(mUpdateTicket.id);
                    }
                }
                else
                {
                    mQuantity.addValue(pAmount);
                    mLastTimeRegenTicket.setValue(now.Value.ToString());
                    regen();
                }
            }
        }
    }
}
