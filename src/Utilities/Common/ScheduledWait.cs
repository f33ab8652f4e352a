using System;

namespace Utilities.Common
{
    /// <summary>
    /// A watchdog: Run waits time seconds of unscaled time and then calls onDone, unless
    /// breakCondition holds first, which ends the wait without the call.
    /// </summary>
    public class ScheduledWait
    {
        public float time;
        public Func<bool> breakCondition;
        public Action onDone;

        public void Run()
        {
            WaitUtil.Start(new WaitUtil.CountdownEvent
            {
                waitTime = time,
                unscaledTime = true,
                breakCondition = breakCondition,
                doSomething = pOverrun =>
                {
                    if (onDone != null)
                    {
                        onDone();
                    }
                }
            });
        }
    }
}
