using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Saved progress of each tutorial step, keyed by its TutorialManager id: not started, ready
    /// (triggered but not finished) or completed.
    /// </summary>
    public class TutorialGroup : DataGroup
    {
        private const int STATE_NONE = 0;
        private const int STATE_READY = 1;
        private const int STATE_COMPLETED = 2;

        private const int TOTAL_TUTORIALS = 13;

        public TutorialGroup(int pId) : base(pId)
        {
            for (int i = 0; i < TOTAL_TUTORIALS; i++)
            {
                addData(IntegerData.create(i, STATE_NONE));
            }
        }

        private IntegerData getState(int pTutId)
        {
            return getDataById<IntegerData>(pTutId);
        }

        public bool isTutCompleted(int pTutId)
        {
            return getState(pTutId).getValue() == STATE_COMPLETED;
        }

        public bool isReady(int pTutId)
        {
            return getState(pTutId).getValue() == STATE_READY;
        }

        /// <summary>
        /// True when any of the steps is ready or completed.
        /// </summary>
        public bool isReadyOrComplete(params int[] pTutIds)
        {
            for (int i = 0; i < pTutIds.Length; i++)
            {
                if (getState(pTutIds[i]).getValue() >= STATE_READY)
                {
                    return true;
                }
            }
            return false;
        }

        public void setTutCompleted(int pTutId)
        {
            IntegerData state = getState(pTutId);
            state.setValue(STATE_COMPLETED);
            state.save();
        }

        /// <summary>
        /// A completed step stays completed.
        /// </summary>
        public void setTutReady(int pTutId)
        {
            IntegerData state = getState(pTutId);
            if (state.getValue() < STATE_READY)
            {
                state.setValue(STATE_READY);
                state.save();
            }
        }
    }
}
