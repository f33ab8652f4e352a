/*
 * Holds the scene's main and UI cameras behind a static instance and converts positions between
 * their world spaces. A conversion projects the point to screen pixels with one camera, takes its
 * fraction of the screen width and height, and lays that fraction over the other camera's view
 * rectangle, starting from its bottom-left corner. It also offers bounds tests against the main
 * camera's view.
 */
using UnityEngine;
using Utilities.Common;
using ralderix;

namespace IdleDefense
{
    public class CameraRenderer : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so it is null until the first instance has started.
        /// </summary>
        public static CameraRenderer instance { get { return mInstance; } }

        [SerializeField]
        private Camera mMainCamera;
        [SerializeField]
        private Camera mUiCamera;

        private static CameraRenderer mInstance;

        // Use this for initialization
        void Start()
        {
            // The first instance to start becomes the shared one, and later ones destroy their
            // GameObject.
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
            // Both cameras end up enabled, whatever their state in the scene.
            this.mMainCamera.enabled = false;
            this.mUiCamera.enabled = false;
            this.mMainCamera.enabled = true;
            this.mUiCamera.enabled = true;


        }

        internal Camera getUICamera()
        {
            return this.mUiCamera;
        }

        internal void setActiveUICamera(bool value)
        {
            this.mUiCamera.enabled = value;
        }

        public Camera getMainCamera()
        {
            return this.mMainCamera;
        }

        internal Vector3 getCorrespondingPositionInUICamera(Transform nonUIObj)
        {
            return GetCorrespondedPositionInUICamera(nonUIObj.position);
        }

        internal Vector3 GetCorrespondedPositionInUICamera(Vector3 nonUIObjPosition)
        {
            // Gives pixel coordinates; the depth is dropped when the result is stored in a
            // Vector2.
            Vector2 correspondPoint = mMainCamera.WorldToScreenPoint(nonUIObjPosition);

            // Example: a point at pixel x 540 on a 1080-wide screen gives a ratio of 0.5.
            float textWidthRatio = correspondPoint.x / Screen.width;
            float textHeigthRatio = correspondPoint.y / Screen.height;

            // Working in a Vector2 means the returned Vector3 always has z 0.
            Vector2 uiCameraSize = mUiCamera.getCameraSize();
            Vector2 bottomLeftUICameraPoint = mUiCamera.transform.position;
            bottomLeftUICameraPoint.x -= uiCameraSize.x / 2;
            bottomLeftUICameraPoint.y -= uiCameraSize.y / 2;

            // Example: a UI view 20 units wide centred at x 0 has its left edge at -10, and a
            // ratio of 0.5 adds 10, giving x 0.
            float distanceFromBottomLeftUICameraPointToTextX = uiCameraSize.x * textWidthRatio;
            float distanceFromBottomLeftUICameraPointToTextY = uiCameraSize.y * textHeigthRatio;
            bottomLeftUICameraPoint.x += distanceFromBottomLeftUICameraPointToTextX;
            bottomLeftUICameraPoint.y += distanceFromBottomLeftUICameraPointToTextY;

            return bottomLeftUICameraPoint;
        }

        /// <summary>
        /// The reverse mapping, from UI camera space into main camera space, using the same
        /// fraction steps.
        /// </summary>
        internal Vector3 GetCorrespondedPositionInNonUICamera(Transform uiObj)
        {
            Vector2 correspondPoint = mUiCamera.WorldToScreenPoint(uiObj.position);
            float textWidthRatio = correspondPoint.x / Screen.width;
            float textHeigthRatio = correspondPoint.y / Screen.height;

            Vector2 nonUiCameraSize = mMainCamera.getCameraSize();
            Vector2 bottomLeftNonUICameraPoint = mMainCamera.transform.position;
            bottomLeftNonUICameraPoint.x -= nonUiCameraSize.x / 2;
            bottomLeftNonUICameraPoint.y -= nonUiCameraSize.y / 2;

            float distanceFromBottomLeftUICameraPointToTextX = nonUiCameraSize.x * textWidthRatio;
            float distanceFromBottomLeftUICameraPointToTextY = nonUiCameraSize.y * textHeigthRatio;
            bottomLeftNonUICameraPoint.x += distanceFromBottomLeftUICameraPointToTextX;
            bottomLeftNonUICameraPoint.y += distanceFromBottomLeftUICameraPointToTextY;

            return bottomLeftNonUICameraPoint;
        }

        internal float getCameraSizeRatio()
        {
            float uiCamSize = this.mUiCamera.orthographicSize;
            float nonUICamSize = this.mMainCamera.orthographicSize;
            // The ratio of the main to the UI orthographic size, kept positive.
            return Mathf.Abs(nonUICamSize / uiCamSize);
        }

        internal bool isInMainCamera(Vector3 position, float offsetX=0, float offsetY =0)
        {
            Vector2 viewSize = mMainCamera.getCameraSize();
            // The view rectangle is widened by the offsets on each side, and negative offsets
            // shrink it; points exactly on an edge count as inside.
            if (position.x > mMainCamera.transform.position.x + viewSize.x / 2 + offsetX)
                return false;
            if (position.x < mMainCamera.transform.position.x - viewSize.x / 2 -offsetX)
                return false;
            if (position.y > mMainCamera.transform.position.y + viewSize.y / 2 + offsetY)
                return false;
            if (position.y < mMainCamera.transform.position.y - viewSize.y / 2 - offsetY)
                return false;
            return true;
        }
        internal bool isInCenterMainCamarea(Transform pObj, float pOffsetX)
        {
            // Tests only x, with strict bounds, within pOffsetX of the camera centre.
            if (pObj.position.x > mMainCamera.transform.position.x - pOffsetX)
            {
                if (pObj.position.x < mMainCamera.transform.position.x + pOffsetX)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
