/*
 * Serializable text key/value pairs and a list holding them, laid out as public fields for
 * field-based serialization.
 */
using System;
using System.Collections.Generic;

namespace ralderix
{
    [Serializable]
    public class SaveKeyValue
    {
        public string key;
        public string value;
    }

    [Serializable]
    public class SaveKeyValueList
    {
        public List<SaveKeyValue> data = new List<SaveKeyValue>();
    }
}
