using System;

namespace ralderix
{
    /// <summary>
    /// Base of the JSON rows that carry an id.
    /// </summary>
    [Serializable]
    public class IdData
    {
        public int ID;
    }
}
