/*
 * Drives parallax scrolling. Each frame it measures the follow camera's horizontal extent and
 * passes the camera center and left and right edges to every BackgroundLayerController.
 * setFollowCamera hands the camera to the layers so they can record their starting state. Unless
 * staticBackground is set, it must run before the first Update, because Update reads
 * mFollowCamera.
 */
namespace IdleDefense
{

    using UnityEngine;
    using ralderix;

    public class BackgroundController : MonoBehaviour
    {

        private Camera mFollowCamera;
        public bool staticBackground;

        public BackgroundLayerController[] layers;

        void OnEnable()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // A static background skips both layer initialization and per-frame updates, so its
            // layers keep their scene positions.
            if (!staticBackground)
            {
                Vector2 cameraSize = UIHelper.getCameraSize(mFollowCamera);

                //Calc Camera center
                Vector3 cameraCenter = mFollowCamera.transform.position;

                //Calc border
                float cameraCenterX = cameraCenter.x;

                // For example, a camera 10 units wide centered at x=5 gives edges 0 and 10, which
                // the layers use for culling.
                float cameraMinX = cameraCenterX - cameraSize.x * 0.5f;
                float cameraMaxX = cameraCenterX + cameraSize.x * 0.5f;

                for (int layerCount = 0; layerCount < layers.Length; layerCount++)
                {
                    layers[layerCount].update(cameraCenter, cameraMinX, cameraMaxX);
                }
            }
        }

        public void setFollowCamera(Camera pFollowCamera)
        {
            mFollowCamera = pFollowCamera;
            if (!staticBackground)
            {
                for (int layerCount = 0; layerCount < layers.Length; layerCount++)
                {
                    layers[layerCount].init(mFollowCamera);
                }
            }
        }

        private int mIndex;
        public void setIndex(int pIndex)
        {
            mIndex = pIndex;
        }

        public int getIndex()
        {
            return mIndex;
        }
    }

}
