// Unity's serialization rules shared by Instantiate, JsonUtility, Resources descriptions and FillBlankReferences.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        // Engine stand-in types keep their state in private fields: all of them count as serialized (unless [NonSerialized]).
        internal static bool isStandIn(Type pType) { return pType.Assembly == typeof(Object).Assembly; }

        // Serialized fields of pType, base class first, in declaration order.
        internal static FieldInfo[] fields(Type pType)
        {
            lock (sFields)
            {
                if (sFields.TryGetValue(pType, out FieldInfo[] cached)) return cached;
                var result = new List<FieldInfo>();
                var chain = new List<Type>();
                for (Type t = pType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (isSerialized(f)) result.Add(f);
                    }
                }
                return sFields[pType] = result.ToArray();
            }
        }
        static bool isSerialized(FieldInfo pField)
        {
            if (pField.IsInitOnly || pField.IsLiteral || pField.IsNotSerialized) return false;
            bool declared = pField.IsPublic || pField.IsDefined(typeof(SerializeField), true);
            if (!declared && !isStandIn(pField.DeclaringType)) return false;
            return isSerializableType(pField.FieldType);
        }
        // The fields JsonUtility writes: those of the engine's own component classes (enabled flag etc.) are not data.
        internal static IEnumerable<FieldInfo> dataFields(Type pType)
        {
            return fields(pType).Where(f => !(isStandIn(f.DeclaringType) && typeof(Component).IsAssignableFrom(f.DeclaringType)));
        }
        internal static bool isListType(Type pType) { return pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>); }
        internal static Type elementType(Type pType) { return pType.IsArray ? pType.GetElementType() : isListType(pType) ? pType.GetGenericArguments()[0] : null; }
        internal static bool isSerializableType(Type pType)
        {
            if (pType.IsArray || isListType(pType))
            {
                if (pType.IsArray && pType.GetArrayRank() != 1) return false;
                Type e = elementType(pType);
                return !e.IsArray && !isListType(e) && isSerializableType(e);
            }
            return isLeaf(pType) || typeof(Object).IsAssignableFrom(pType) || isPlainSerializable(pType);
        }
        internal static bool isLeaf(Type pType) { return pType.IsPrimitive || pType.IsEnum || pType == typeof(string); }
        // A [Serializable] class or struct of the game or of the stand-in (not an engine object, delegate or BCL collection).
        internal static bool isPlainSerializable(Type pType)
        {
            if (pType.IsAbstract || pType.IsInterface || typeof(Delegate).IsAssignableFrom(pType) || typeof(Object).IsAssignableFrom(pType)) return false;
            if (pType.Namespace != null && pType.Namespace.StartsWith("System")) return false;
            return pType.IsDefined(typeof(SerializableAttribute), false);
        }
        internal static object create(Type pType)
        {
            if (pType.IsValueType) return Activator.CreateInstance(pType);
            ConstructorInfo c = pType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(pType);
        }
        // Unity never hands out null for a serialized string, array, List or [Serializable] class field.
        internal static object emptyValue(Type pType)
        {
            if (pType == typeof(string)) return "";
            if (pType.IsArray) return Array.CreateInstance(pType.GetElementType(), 0);
            if (isListType(pType) || isPlainSerializable(pType)) return create(pType);
            return null;
        }

        // Copies a serialized value as Instantiate does: by value, with engine-object references remapped through pMap.
        internal static object copy(object pValue, Type pType, Dictionary<Object, Object> pMap, int pDepth)
        {
            if (pValue == null) return pDepth < 10 ? emptyValue(pType) : null;
            if (pValue is Object o) return pMap != null && pMap.TryGetValue(o, out Object mapped) ? mapped : o;
            if (isLeaf(pValue.GetType())) return pValue;
            if (pType.IsArray || isListType(pType))
            {
                Type e = elementType(pType);
                return JsonUtility.collection(pType, ((IEnumerable)pValue).Cast<object>().Select(x => copy(x, e, pMap, pDepth + 1)).ToList());
            }
            if (pDepth >= 10) return null;
            // This rebuilds the value's own runtime type, whereas Unity, without
            // SerializeReference, rebuilds the field's declared type and drops derived-class data.
            object clone = create(pValue.GetType());
            copyFields(pValue, clone, pMap, pDepth + 1);
            return clone;
        }
        internal static void copyFields(object pFrom, object pTo, Dictionary<Object, Object> pMap, int pDepth)
        {
            foreach (FieldInfo f in fields(pFrom.GetType())) f.SetValue(pTo, copy(f.GetValue(pFrom), f.FieldType, pMap, pDepth));
        }

        static readonly Dictionary<string, Type> sTypesByName = new Dictionary<string, Type>();
        // A type by simple or full name in every loaded assembly.
        internal static Type findType(string pName)
        {
            lock (sTypesByName)
            {
                if (sTypesByName.TryGetValue(pName, out Type cached)) return cached;
                var all = new List<Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try { all.AddRange(a.GetTypes()); }
                    catch (ReflectionTypeLoadException e) { all.AddRange(e.Types.Where(t => t != null)); }
                }
                Type found = all.FirstOrDefault(t => t.FullName == pName) ?? all.FirstOrDefault(t => t.Name == pName);
                if (found != null) sTypesByName[pName] = found;
                return found;
            }
        }
    }
}
