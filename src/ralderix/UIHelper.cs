using UnityEngine;
using UnityEngine.UI;

namespace ralderix
{
    /// <summary>
    /// Helpers for showing, filling and creating scene objects. The methods taking the object
    /// first are also usable as extension methods (x.setVisible(b), image.setSprite(s)...).
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Shows or hides the component's GameObject; nothing changes when it is already in that
        /// state.
        /// </summary>
        public static void setVisible<T>(this T pComponent, bool pVisible) where T : Component
        {
            if (pComponent.gameObject.activeSelf != pVisible)
            {
                pComponent.gameObject.SetActive(pVisible);
            }
        }

        public static bool isVisible(Component pComponent)
        {
            return pComponent.gameObject.activeSelf;
        }

        public static void setSprite(this Image pImage, Sprite pSprite)
        {
            pImage.sprite = pSprite;
        }

        public static void setText(this Text pText, string pValue)
        {
            pText.text = pValue;
        }

        /// <summary>
        /// World-space size of what an orthographic camera shows: (width, height).
        /// </summary>
        public static Vector2 getCameraSize(this Camera pCamera)
        {
            float height = pCamera.orthographicSize * 2f;
            return new Vector2(height * pCamera.aspect, height);
        }

        public static Vector2 getSpriteSize(Sprite pSprite)
        {
            return pSprite.bounds.size;
        }

        public static T instantiate<T>(T pPrefab, Transform pParent) where T : Object
        {
            return Object.Instantiate(pPrefab, pParent);
        }

        public static T instantiate<T>(T pPrefab, Transform pParent, bool pWorldPositionStays) where T : Object
        {
            return Object.Instantiate(pPrefab, pParent, pWorldPositionStays);
        }

        public static T instantiate<T>(T pPrefab, string pName, Transform pParent) where T : Object
        {
            T instance = Object.Instantiate(pPrefab, pParent);
            instance.name = pName;
            return instance;
        }

        public static GameObject createGameObject(string pName, Transform pParent)
        {
            var gameObject = new GameObject(pName);
            gameObject.transform.SetParent(pParent, false);
            return gameObject;
        }

        /// <summary>
        /// Zero local position and rotation, unit scale.
        /// </summary>
        public static void resetTransform(Transform pTransform)
        {
            pTransform.localPosition = Vector3.zero;
            pTransform.localRotation = Quaternion.identity;
            pTransform.localScale = Vector3.one;
        }
    }
}
