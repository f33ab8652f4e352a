using System.Collections;
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension methods on components and transforms, and the list pools: a List of components
/// whose inactive entries are free. Free deactivates every entry; Obtain activates a free one or
/// clones a template into the list. Global, so code in every namespace sees them.
/// </summary>
public static class ComponentExtension
{
    public static void SetActive(this Component pComponent, bool value)
    {
        pComponent.gameObject.SetActive(value);
    }

    /// <summary>
    /// True for a prefab asset, which lives outside every scene.
    /// </summary>
    public static bool IsPrefab(this GameObject pGameObject)
    {
        return !pGameObject.scene.IsValid();
    }

    public static T ObtainComponent<T>(this Component pComponent) where T : Component
    {
        T component = pComponent.GetComponent<T>();
        if (component == null)
        {
            component = pComponent.gameObject.AddComponent<T>();
        }
        return component;
    }

    public static void SetOutlineColor(this Text pText, Color pColor)
    {
        pText.ObtainComponent<Outline>().effectColor = pColor;
    }

    public static void Reset(this Transform pTransform)
    {
        UIHelper.resetTransform(pTransform);
    }

    public static void SetX(this Transform pTransform, float pX)
    {
        Vector3 position = pTransform.position;
        position.x = pX;
        pTransform.position = position;
    }

    public static void SetY(this Transform pTransform, float pY)
    {
        Vector3 position = pTransform.position;
        position.y = pY;
        pTransform.position = position;
    }

    public static void SetX(this RectTransform pTransform, float pX)
    {
        Vector2 position = pTransform.anchoredPosition;
        position.x = pX;
        pTransform.anchoredPosition = position;
    }

    public static void SetY(this RectTransform pTransform, float pY)
    {
        Vector2 position = pTransform.anchoredPosition;
        position.y = pY;
        pTransform.anchoredPosition = position;
    }

    public static void SetLocalX(this Transform pTransform, float pX)
    {
        Vector3 position = pTransform.localPosition;
        position.x = pX;
        pTransform.localPosition = position;
    }

    public static void SetScaleY(this Transform pTransform, float pY)
    {
        Vector3 scale = pTransform.localScale;
        scale.y = pY;
        pTransform.localScale = scale;
    }

    /// <summary>
    /// Faces the transform along x: the sign of pDirection becomes the sign of its x scale.
    /// </summary>
    public static void FlipX(this Transform pTransform, int pDirection)
    {
        Vector3 scale = pTransform.localScale;
        scale.x = Mathf.Abs(scale.x) * (pDirection < 0 ? -1 : 1);
        pTransform.localScale = scale;
    }

    public static void Free<T>(this List<T> pList) where T : Component
    {
        for (int i = 0; i < pList.Count; i++)
        {
            pList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the first free entry (moving it under pParent) or, with none free, adds an
    /// active clone of pTemplate under pParent.
    /// </summary>
    public static T Obtain<T>(this List<T> pList, GameObject pTemplate, Transform pParent) where T : Component
    {
        int index = indexOfFree(pList);
        if (index >= 0)
        {
            return reuse(pList[index], pParent);
        }
        T clone = Object.Instantiate(pTemplate, pParent).GetComponent<T>();
        clone.gameObject.SetActive(true);
        pList.Add(clone);
        return clone;
    }

    /// <summary>
    /// Same, with the list's first entry as the template.
    /// </summary>
    public static T Obtain<T>(this List<T> pList, Transform pParent) where T : Component
    {
        return pList.Obtain(pList[0].gameObject, pParent);
    }

    /// <summary>
    /// Same, but the list never grows past pMaxSize: when every entry is in use the one in use
    /// longest is handed out again.
    /// </summary>
    public static T Obtain<T>(this List<T> pList, Transform pParent, int pMaxSize) where T : Component
    {
        int index = indexOfFree(pList);
        if (index < 0)
        {
            if (pList.Count < pMaxSize)
            {
                return pList.Obtain(pParent);
            }
            index = 0;
        }
        T item = reuse(pList[index], pParent);
        pList.RemoveAt(index);
        pList.Add(item);
        return item;
    }

    /// <summary>
    /// Fills the list with pCount free clones of pPrefab under pParent.
    /// </summary>
    public static void Prepare<T>(this List<T> pList, T pPrefab, Transform pParent, int pCount) where T : Component
    {
        for (int i = 0; i < pCount; i++)
        {
            addFreeClone(pList, pPrefab, pParent);
        }
    }

    /// <summary>
    /// Same, but only the first clone is made now; pOwner makes the rest one per frame.
    /// </summary>
    public static void Prepare<T>(this List<T> pList, T pPrefab, Transform pParent, MonoBehaviour pOwner, int pCount) where T : Component
    {
        if (pCount > 0)
        {
            addFreeClone(pList, pPrefab, pParent);
            pOwner.StartCoroutine(iEPrepare(pList, pPrefab, pParent, pCount - 1));
        }
    }

    /// <summary>
    /// Lower-case forms of Free and Obtain used by older code.
    /// </summary>
    public static void free<T>(this List<T> pList) where T : Component
    {
        pList.Free();
    }

    public static T obtain<T>(this List<T> pList, GameObject pTemplate, Transform pParent) where T : Component
    {
        return pList.Obtain(pTemplate, pParent);
    }

    private static IEnumerator iEPrepare<T>(List<T> pList, T pPrefab, Transform pParent, int pCount) where T : Component
    {
        for (int i = 0; i < pCount; i++)
        {
            yield return null;
            addFreeClone(pList, pPrefab, pParent);
        }
    }

    private static int indexOfFree<T>(List<T> pList) where T : Component
    {
        for (int i = 0; i < pList.Count; i++)
        {
            if (!pList[i].gameObject.activeSelf)
            {
                return i;
            }
        }
        return -1;
    }

    private static T reuse<T>(T pItem, Transform pParent) where T : Component
    {
        if (pParent != null && pItem.transform.parent != pParent)
        {
            pItem.transform.SetParent(pParent, false);
        }
        pItem.gameObject.SetActive(true);
        return pItem;
    }

    private static void addFreeClone<T>(List<T> pList, T pPrefab, Transform pParent) where T : Component
    {
        T clone = Object.Instantiate(pPrefab, pParent);
        clone.gameObject.SetActive(false);
        pList.Add(clone);
    }
}
