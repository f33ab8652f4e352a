// Engine.FillBlankReferences: gives every unassigned serialized reference a blank object, as a loaded scene or prefab would have.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class BlankFiller
    {
        const int MaxDepth = 12;
        // The types being filled along the current path (also across the blank prefabs made on the way) and the components.
        static readonly List<Type> sPath = new List<Type>();
        static readonly List<Component> sPathComponents = new List<Component>();

        internal static void fill(GameObject pRoot, Func<FieldInfo, bool> pIsPrefabField)
        {
            foreach (Component c in pRoot.GetComponentsInChildren<Component>(true))
            {
                if (!(c is Transform)) fillComponent(c, pIsPrefabField);
            }
        }

        static void fillComponent(Component pComponent, Func<FieldInfo, bool> pIsPrefabField)
        {
            Type type = pComponent.GetType();
            if (sPath.Count >= MaxDepth || sPath.Contains(type)) return;
            sPath.Add(type);
            sPathComponents.Add(pComponent);
            try
            {
                fillObject(pComponent, pComponent.gameObject, pIsPrefabField);
            }
            finally
            {
                sPath.RemoveAt(sPath.Count - 1);
                sPathComponents.RemoveAt(sPathComponents.Count - 1);
            }
        }

        // Fills the serialized fields of pTarget (a component or a [Serializable] value); new children go under pOwner.
        static void fillObject(object pTarget, GameObject pOwner, Func<FieldInfo, bool> pIsPrefabField)
        {
            foreach (FieldInfo f in fields(pTarget.GetType()))
            {
                object current = f.GetValue(pTarget);
                Type type = f.FieldType;
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if ((object)current != null || type.IsAbstract || type.IsInterface || type == typeof(Object)) continue;
                    // A reference back to a game component being filled on this path points at it, as in the prefab it came from.
                    Component owner = Serial.isStandIn(type) ? null : sPathComponents.LastOrDefault(c => type.IsInstanceOfType(c));
                    if (owner != null)
                    {
                        f.SetValue(pTarget, owner);
                        continue;
                    }
                    bool prefab = pIsPrefabField != null && Description.isPrefabType(type) && pIsPrefabField(f);
                    Object made = prefab ? Description.blankAsset(type, f.Name, pIsPrefabField) : shared(pTarget, f, pIsPrefabField) ?? blank(type, f, pOwner, pIsPrefabField);
                    if (prefab && made != null) dress(made is GameObject ? (GameObject)made : ((Component)made).gameObject, made as Component, f, pIsPrefabField);
                    f.SetValue(pTarget, made);
                    if (made != null && Engine.SetUpBlank != null) Engine.SetUpBlank(pTarget, f, made);
                    continue;
                }
                if (current == null)
                {
                    current = Serial.emptyValue(type);
                    if (current == null) continue;
                    f.SetValue(pTarget, current);
                }
                // A list whose first element the code clones as a template holds one blank element, as in the prefab.
                // A list the prefab fills with a fixed number of entries (Engine.ListLength) holds that many.
                int length = current is System.Collections.IList ? Engine.ListLength?.Invoke(f) ?? 0 : 0;
                if (length == 0 && Engine.IsTemplateList != null && Engine.IsTemplateList(f)) length = 1;
                if (current is System.Collections.IList list && list.Count == 0 && length > 0)
                {
                    Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    Array entries = Array.CreateInstance(element, length);
                    for (int i = 0; i < length; i++)
                    {
                        Object entry = blank(element, f, pOwner, pIsPrefabField);
                        entries.SetValue(entry, i);
                        if (entry != null && Engine.SetUpBlank != null) Engine.SetUpBlank(pTarget, f, entry);
                    }
                    if (type.IsArray) f.SetValue(pTarget, entries);
                    else foreach (object entry in entries) list.Add(entry);
                    continue;
                }
                if (!Serial.isPlainSerializable(current.GetType()) || sPath.Count >= MaxDepth || sPath.Contains(type)) continue;
                sPath.Add(type);
                fillObject(current, pOwner, pIsPrefabField);
                sPath.RemoveAt(sPath.Count - 1);
                if (type.IsValueType) f.SetValue(pTarget, current);
            }
        }
        // Only public or [SerializeField] fields, also on stand-in types (their other private state is not a reference to fill).
        static IEnumerable<FieldInfo> fields(Type pType)
        {
            return Serial.fields(pType).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        // What the editor gives such an object besides the field's own component: the scene's own extras come from
        // Engine.ExtraComponents; a button draws itself with its graphic among them, else an Image, its target graphic.
        static void dress(GameObject pObject, Component pComponent, FieldInfo pField, Func<FieldInfo, bool> pIsPrefabField)
        {
            if (Engine.ExtraComponents != null)
                foreach (Type extra in Engine.ExtraComponents(pField))
                    if (pObject.GetComponent(extra) == null) fillComponent(pObject.AddComponent(extra), pIsPrefabField);
            if (pComponent is UI.Selectable selectable && selectable.targetGraphic == null)
                selectable.targetGraphic = pObject.GetComponent<UI.Graphic>() ?? pObject.AddComponent<UI.Image>();
            if (Engine.ExtraChildren != null)
            {
                foreach (Type extra in Engine.ExtraChildren(pField))
                {
                    var child = new GameObject(extra.Name, pObject.mScene, true);
                    child.transform.SetParent(pObject.transform, false);
                    Component c = child.AddComponent(extra);
                    if (!(c is Transform)) fillComponent(c, pIsPrefabField);
                }
            }
            // ... and a button's label is a Text child, after the scene's own children.
            if (pComponent is UI.Button && pObject.GetComponentInChildren<UI.Text>(true) == null)
            {
                var label = new GameObject("Text", pObject.mScene, true);
                label.transform.SetParent(pObject.transform, false);
                label.AddComponent<UI.Text>();
            }
        }

        // A component on the object behind another field of the same owner (Engine.SharesObjectWith), once that one is filled.
        static Object shared(object pTarget, FieldInfo pField, Func<FieldInfo, bool> pIsPrefabField)
        {
            string other = Engine.SharesObjectWith == null ? null : Engine.SharesObjectWith(pField);
            FieldInfo otherField = other == null ? null : fields(pTarget.GetType()).FirstOrDefault(f => f.Name == other);
            object value = otherField == null ? null : otherField.GetValue(pTarget);
            GameObject go = value as GameObject ?? (value as Component)?.gameObject;
            if (go == null || !typeof(Component).IsAssignableFrom(pField.FieldType)) return null;
            Component c = go.GetComponent(pField.FieldType);
            if (c != null) return c;
            c = go.AddComponent(pField.FieldType);
            dress(go, c, pField, pIsPrefabField);
            if (!(c is Transform)) fillComponent(c, pIsPrefabField);
            return c;
        }

        static Object blank(Type pType, FieldInfo pField, GameObject pOwner, Func<FieldInfo, bool> pIsPrefabField)
        {
            string pName = pField.Name;
            if (!Description.isPrefabType(pType)) return Description.blankAsset(pType, pName);
            // Built inactive so that Awake (in a live scene) sees the filled fields, as after a scene load; like the UI
            // objects most references point at, it carries a RectTransform (which is a Transform as well).
            var child = new GameObject(pName, pOwner.mScene, true);
            child.mActiveSelf = false;
            Transform parent = pOwner.transform;
            if (Engine.IsHeld != null && Engine.IsHeld(pField))
            {
                var holder = new GameObject(pName + "Holder", pOwner.mScene, true);
                holder.transform.SetParent(parent, false);
                parent = holder.transform;
            }
            child.transform.SetParent(parent, false);
            Component c = pType == typeof(GameObject) || pType == typeof(Transform) ? child.transform : child.AddComponent(pType);
            dress(child, c, pField, pIsPrefabField);
            if (!(c is Transform)) fillComponent(c, pIsPrefabField);
            child.SetActive(true);
            return pType == typeof(GameObject) ? (Object)child : c;
        }
    }
}
