// Stand-in for UnityEngine.JsonUtility with Unity's rules: serialized fields only (public or [SerializeField], of
// serializable types), no properties or dictionaries, top level must be an object, missing fields keep their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// ToJson walks an object's fields through write and writeValue, recursing into nested objects,
    /// lists and arrays and cutting nesting deeper than ten levels to an empty object. FromJson and
    /// FromJsonOverwrite parse the text into a JObject, then populate sets each field present in it
    /// through read. read reuses the current value of a nested object so that fields missing from
    /// the JSON survive, and collection builds the array or list. Fields of Object types are
    /// written as instance IDs and never read back.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object pObj) { return ToJson(pObj, false); }
        public static string ToJson(object pObj, bool pPrettyPrint)
        {
            if (pObj == null) return "";
            if (Serial.isLeaf(pObj.GetType()) || pObj is IEnumerable) return "{}";
            return write(pObj, 0).ToString(pPrettyPrint ? Formatting.Indented : Formatting.None);
        }
        public static T FromJson<T>(string pJson) { return (T)FromJson(pJson, typeof(T)); }
        public static object FromJson(string pJson, Type pType)
        {
            if (string.IsNullOrEmpty(pJson)) return pType.IsValueType ? Activator.CreateInstance(pType) : null;
            if (typeof(Object).IsAssignableFrom(pType)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + pType.Name + ".'");
            object target = Serial.create(pType);
            populate(target, parse(pJson));
            return target;
        }
        public static void FromJsonOverwrite(string pJson, object pObjectToOverwrite)
        {
            if (string.IsNullOrEmpty(pJson)) return;
            populate(pObjectToOverwrite, parse(pJson));
        }

        static JObject parse(string pJson)
        {
            JToken token;
            try
            {
                token = JToken.Parse(pJson);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            if (!(token is JObject o)) throw new ArgumentException("JSON must represent an object type.");
            return o;
        }

        static JToken write(object pObj, int pDepth)
        {
            var o = new JObject();
            foreach (FieldInfo f in Serial.dataFields(pObj.GetType())) o[f.Name] = writeValue(f.GetValue(pObj), f.FieldType, pDepth + 1);
            return o;
        }
        static JToken writeValue(object pValue, Type pType, int pDepth)
        {
            if (typeof(Object).IsAssignableFrom(pType)) return new JObject { ["instanceID"] = pValue is Object u && u ? u.GetInstanceID() : 0 };
            if (pValue == null) pValue = Serial.emptyValue(pType);
            if (pValue == null) return JValue.CreateNull();
            if (pType.IsEnum) return new JValue(Convert.ToInt64(pValue));
            if (Serial.isLeaf(pType)) return new JValue(pValue);
            Type element = Serial.elementType(pType);
            if (element != null) return new JArray(((IEnumerable)pValue).Cast<object>().Select(x => writeValue(x, element, pDepth + 1)));
            return pDepth > 10 ? new JObject() : write(pValue, pDepth);
        }

        static void populate(object pTarget, JObject pJson)
        {
            foreach (FieldInfo f in Serial.dataFields(pTarget.GetType()))
            {
                JToken token = pJson[f.Name];
                if (token == null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(pTarget, read(f.FieldType, token, f.GetValue(pTarget)));
            }
        }
        // A value of pType from pToken; fields missing in an object keep the values of pCurrent (or of a fresh instance).
        internal static object read(Type pType, JToken pToken, object pCurrent)
        {
            if (typeof(Object).IsAssignableFrom(pType)) return pCurrent;
            if (pToken.Type == JTokenType.Null) return Serial.emptyValue(pType) ?? (pType.IsValueType ? Activator.CreateInstance(pType) : null);
            if (pType == typeof(string)) return pToken.Type == JTokenType.String ? (string)pToken : pToken.ToString(Formatting.None);
            if (pType.IsEnum) return Enum.ToObject(pType, pToken.Type == JTokenType.String ? Enum.Parse(pType, (string)pToken) : Convert.ToInt64((double)pToken));
            if (pType == typeof(bool)) return pToken.Type == JTokenType.Boolean ? (bool)pToken : Convert.ToDouble(((JValue)pToken).Value, CultureInfo.InvariantCulture) != 0;
            if (pType.IsPrimitive)
            {
                object raw = ((JValue)pToken).Value;
                if (pType == typeof(float) || pType == typeof(double)) return Convert.ChangeType(raw, pType, CultureInfo.InvariantCulture);
                if (raw is string s) raw = double.Parse(s, CultureInfo.InvariantCulture);
                return Convert.ChangeType(raw is double d ? Math.Truncate(d) : raw, pType, CultureInfo.InvariantCulture);
            }
            Type element = Serial.elementType(pType);
            if (element != null)
            {
                if (!(pToken is JArray array)) return Serial.emptyValue(pType);
                return collection(pType, array.Select(t => read(element, t, null)).ToList());
            }
            if (!(pToken is JObject o)) return pCurrent ?? Serial.emptyValue(pType);
            object target = pCurrent ?? Serial.create(pType);
            populate(target, o);
            return target;
        }
        internal static object collection(Type pType, List<object> pItems)
        {
            Type element = Serial.elementType(pType);
            if (pType.IsArray)
            {
                Array a = Array.CreateInstance(element, pItems.Count);
                for (int i = 0; i < pItems.Count; i++) a.SetValue(pItems[i], i);
                return a;
            }
            var list = (IList)Activator.CreateInstance(pType);
            foreach (object x in pItems) list.Add(x);
            return list;
        }
    }
}
