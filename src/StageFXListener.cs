/*
 * Holds two one-shot callbacks for a stage transition. onNewWorldStart resets the controller's
 * animator bools and then fires the start callback. onNewWorldAnimEnd hides the controller and
 * then fires the end callback.
 */
using System;
using UnityEngine;
using ralderix;

namespace IdleDefense {
    public class StageFXListener : MonoBehaviour
    {
        public StageTransitionFXController stageFxCtr;

        private Action mNewWorldStart;
        private Action mNewWorldEnd;

        public void clearEvents()
        {
            mNewWorldStart = null;
            mNewWorldEnd = null;
        }

        public void setOnNewWorldStartListener(Action pNewWorldStart)
        {
            mNewWorldStart = pNewWorldStart;
        }

        public void setOnNewWorldEndListener(Action pNewWorldEnd)
        {
            mNewWorldEnd = pNewWorldEnd;
        }

        public void onNewWorldStart()
        {
            stageFxCtr.resetVariables();
            if (mNewWorldStart != null)
            {
                mNewWorldStart();
            }
            // The callback is cleared after firing, so repeated calls do nothing until a listener
            // is set again.
            mNewWorldStart = null;
        }

        public void onNewWorldAnimEnd()
        {
            UIHelper.setVisible(stageFxCtr, false);
            if (mNewWorldEnd != null)
            {
                mNewWorldEnd();
            }
            mNewWorldEnd = null;
        }
    }
}
