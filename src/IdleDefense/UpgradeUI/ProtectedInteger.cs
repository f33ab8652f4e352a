using UnityEngine;

namespace IdleDefense.UpgradeUI
{
    /// <summary>
    /// An int kept in memory only XOR-ed with a key that changes on every write, so memory scanners
    /// cannot find or freeze the plain value.
    /// </summary>
    public class ProtectedInteger
    {
        private int mKey;
        private int mMaskedValue;

        public static ProtectedInteger create()
        {
            ProtectedInteger value = new ProtectedInteger();
            value.setValue(0);
            return value;
        }

        public int getValue()
        {
            return mMaskedValue ^ mKey;
        }

        public void setValue(int pValue)
        {
            mKey = Random.Range(1, int.MaxValue);
            mMaskedValue = pValue ^ mKey;
        }
    }
}
