using System;
using System.Collections.Generic;
using System.Globalization;

namespace ralderix
{
    /// <summary>
    /// A countdown on the wall clock that keeps running while the game is closed: its end time is
    /// saved. Its manager checks it every frame; when the end is reached the task stops and its
    /// finish listener gets the remaining seconds, zero or negative (how long ago it ended, e.g.
    /// -3600 when it ended an hour before the game was opened again). With auto-save, start, stop
    /// and the finish are saved at once; otherwise with its group.
    /// </summary>
    public class TimerTask : FunData
    {
        private TimerTaskManager mManager;
        private bool mAutoSave;
        private bool mRunning;
        private long mEndMillis;
        private Action<TimerTask, int> mFinishListener;

        public TimerTask(int pId, TimerTaskManager pManager, bool pAutoSave = true) : base(pId)
        {
            mManager = pManager;
            mAutoSave = pAutoSave;
            pManager.add(this);
        }

        public static TimerTask createTask(int pId)
        {
            return new TimerTask(pId, RGame.getInstance().getTimerTaskManager());
        }

        public void setTaskFinishListener(Action<TimerTask, int> pListener)
        {
            mFinishListener = pListener;
        }

        public void start(long pSeconds)
        {
            mEndMillis = mManager.getNowMillis() + pSeconds * 1000;
            mRunning = true;
            autoSave();
        }

        public void addTimeSeconds(int pSeconds)
        {
            mEndMillis += pSeconds * 1000L;
            autoSave();
        }

        public void stop()
        {
            mRunning = false;
            autoSave();
        }

        /// <summary>
        /// Ends a running countdown now: the next check finishes it and calls the listener.
        /// </summary>
        public void markFinished()
        {
            if (!mRunning)
                return;
            mEndMillis = mManager.getNowMillis();
            autoSave();
        }

        /// <summary>
        /// True from start until the finish listener has been called (or stop).
        /// </summary>
        public bool isRunning()
        {
            return mRunning;
        }

        public int getRemainSeconds()
        {
            if (!mRunning)
                return 0;
            long remain = mEndMillis - mManager.getNowMillis();
            return remain > 0 ? (int)((remain + 999) / 1000) : 0;
        }

        internal void update(long pNowMillis)
        {
            if (!mRunning || pNowMillis < mEndMillis)
                return;
            mRunning = false;
            autoSave();
            if (mFinishListener != null)
                mFinishListener(this, (int)((mEndMillis - pNowMillis) / 1000));
        }

        private void autoSave()
        {
            if (mAutoSave)
                save();
        }

        public override void save()
        {
            saveText(mRunning ? mEndMillis.ToString(CultureInfo.InvariantCulture) : "0");
        }

        public override void load()
        {
            string text = loadText();
            if (text == null)
                return;
            mEndMillis = long.Parse(text, CultureInfo.InvariantCulture);
            mRunning = mEndMillis > 0;
        }

        public override void resetData()
        {
            mRunning = false;
            mEndMillis = 0;
        }
    }

    /// <summary>
    /// Checks every TimerTask made with it once a frame (RGame drives it).
    /// </summary>
    public class TimerTaskManager
    {
        private TimeManager mTimeManager;
        private List<TimerTask> mTasks = new List<TimerTask>();

        public TimerTaskManager(TimeManager pTimeManager)
        {
            mTimeManager = pTimeManager;
        }

        internal void add(TimerTask pTask)
        {
            mTasks.Add(pTask);
        }

        internal long getNowMillis()
        {
            return mTimeManager.getNowMillis();
        }

        internal void update()
        {
            long now = getNowMillis();
            for (int i = 0; i < mTasks.Count; i++)
                mTasks[i].update(now);
        }
    }
}
