using System;
using System.Collections.Generic;

namespace ralderix
{
    /// <summary>
    /// A value that calls onValueChange whenever it is set to something different.
    /// </summary>
    public class ObservedValue<T>
    {
        private T mValue;

        public Action onValueChange;

        public ObservedValue(T pValue)
        {
            mValue = pValue;
        }

        public T Value
        {
            get { return mValue; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(mValue, value))
                    return;
                mValue = value;
                if (onValueChange != null)
                    onValueChange();
            }
        }
    }
}
