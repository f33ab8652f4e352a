// Instantiate: clones a GameObject hierarchy with its components' serialized fields, remapping references inside the copy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// An asset is copied field by field into a new instance. For a GameObject, cloneTree builds
    /// the copy, mapping each original object, transform and kept component to its copy, so copying
    /// fields through that map points references at copies; the root joins the parent or scene and
    /// the argument's copy is returned.
    /// </summary>
    internal static class Cloner
    {
        internal static Object instantiate(Object pOriginal, Transform pParent, bool pWorldPositionStays, Vector3? pPosition, Quaternion? pRotation)
        {
            if ((object)pOriginal == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = pOriginal is Component c ? c.gameObject : pOriginal as GameObject;
            if (source == null)
            {
                // An asset (ScriptableObject, Material, ...): a copy of its serialized fields.
                var copy = (Object)Serial.create(pOriginal.GetType());
                Serial.copyFields(pOriginal, copy, null, 0);
                copy.name = pOriginal.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = cloneTree(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from) Serial.copyFields(from, pair.Value, map, 0);
            }
            clone.name = source.name + "(Clone)";
            Transform ct = clone.transform;
            SceneData scene = pParent != null ? pParent.gameObject.mScene : SceneData.constructionScene();
            if (pParent != null)
            {
                ct.mParent = pParent;
                pParent.mChildren.Add(ct);
                if (pWorldPositionStays) { ct.position = source.transform.position; ct.rotation = source.transform.rotation; }
            }
            else
            {
                ct.position = source.transform.position;
                ct.rotation = source.transform.rotation;
                if (scene != null) scene.mRoots.Add(ct);
            }
            ct.setScene(scene);
            if (pPosition.HasValue) ct.position = pPosition.Value;
            if (pRotation.HasValue) ct.rotation = pRotation.Value;
            Lifecycle.syncTree(clone);
            return map[pOriginal];
        }

        static GameObject cloneTree(GameObject pSource, Dictionary<Object, Object> pMap)
        {
            var go = new GameObject(pSource.name, null, pSource.transform is RectTransform);
            go.mActiveSelf = pSource.mActiveSelf;
            go.tag = pSource.tag;
            go.layer = pSource.layer;
            pMap[pSource] = go;
            pMap[pSource.transform] = go.transform;
            foreach (Component c in pSource.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.mGameObject = go;
                go.mComponents.Add(copy);
                pMap[c] = copy;
            }
            foreach (Transform child in pSource.transform.mChildren)
            {
                GameObject cc = cloneTree(child.gameObject, pMap);
                cc.transform.mParent = go.transform;
                go.transform.mChildren.Add(cc.transform);
            }
            return go;
        }
    }
}
