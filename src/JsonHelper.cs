using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// JSON arrays through JsonUtility, which only reads objects: the array text is wrapped in an
    /// object before parsing.
    /// </summary>
    public class JsonHelper
    {
        [Serializable]
        private class Wrapper<T>
        {
            public T[] items;
        }

        public static T[] getJsonArray<T>(string pJson)
        {
            return JsonUtility.FromJson<Wrapper<T>>("{\"items\":" + pJson + "}").items;
        }

        public static List<T> getJsonList<T>(string pJson)
        {
            return new List<T>(getJsonArray<T>(pJson));
        }

        /// <summary>
        /// Reads a Resources text file holding {"data":[…]}.
        /// </summary>
        public static JsonArrayData<T> loadFile<T>(string pPath)
        {
            return JsonUtility.FromJson<JsonArrayData<T>>(ParserUtils.getTextContent(pPath));
        }
    }

    [Serializable]
    public class JsonArrayData<T>
    {
        public List<T> data;
    }
}
