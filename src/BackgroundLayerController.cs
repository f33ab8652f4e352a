/*
 * Scrolls one parallax layer. The layer's child sprites form one tile, and that tile is copied
 * into four tiles laid side by side. init records the layer's and the camera's starting positions
 * and builds the tiles. Each update shifts the layer by the camera's movement scaled by (1 -
 * velocity), re-lays the tiles from a start point set by how far the camera has moved relative to
 * the layer, and hides sprites outside the camera edges.
 */
namespace IdleDefense
{

    using System.Collections.Generic;
    using UnityEngine;
    using ralderix;

    public class BackgroundLayerController : MonoBehaviour
    {

        public enum LAYER : int
        {
            NORMAL = 0,
            FORE_GROUND = 1
        }

        private const int VISIBLE_TILES_COUNT = 4;

        public float velocityX;
        public float velocityY;

        public LAYER layer;

        [SerializeField]
        public float tileWidth = 19.2f;
        private List<LayerTile> mObjectList;
        private Vector3 mOriginPosition;
        private Vector3 mInitCameraCenter;

        private float mCameraDeviation;

        private void setPosition(int pTileIndex, float pStartX, int pStep, int pZindex)
        {
            mObjectList[pTileIndex].setPosition(pStartX, pStep, tileWidth, pZindex);
        }

        public void init(Camera pFollowCamera)
        {
            var cameraCenter = pFollowCamera.transform.position;
            float cameraWidth = UIHelper.getCameraSize(pFollowCamera).x;
            // This is zero only when the camera is exactly 19.2 units wide. update tests only
            // whether it is zero, to decide whether the tile row starts one tile back.
            mCameraDeviation = (19.2f - cameraWidth) * 0.5f;
            mOriginPosition = transform.position;
            mInitCameraCenter = cameraCenter;

            mObjectList = new List<LayerTile>();
            // Read once before any cloning, so later createTiles calls copy only the original
            // children and not earlier clones.
            int layerChildCount = transform.childCount;
            for (int tileIndex = 0; tileIndex < VISIBLE_TILES_COUNT; tileIndex++)
            {//Clone from original
                createTiles(layerChildCount, tileIndex);
            }
        }

        private void createTiles(int pCount, int pStep)
        {
            LayerTile tile = new LayerTile();
            for (int cropCounter2 = 0; cropCounter2 < pCount; cropCounter2++)
            {
                Transform obj;
                Transform cropChild = transform.GetChild(cropCounter2);
                // Tile 0 reuses the original children, while tiles 1 to 3 are clones with the same
                // local positions. Each child is expected to have a SpriteRenderer.
                if (pStep > 0)
                {
                    GameObject newCrop = Instantiate(cropChild.gameObject, transform);
                    Vector3 cropPosition = cropChild.localPosition;
                    newCrop.transform.localPosition = cropPosition;
                    obj = newCrop.transform;
                }
                else
                {
                    obj = cropChild;
                }
                tile.collect(obj.GetComponent<SpriteRenderer>());
            }

            mObjectList.Add(tile);
        }

        public void update(Vector2 pCameraCenter, float pMinCamX, float pMaxCamX)
        {
            float cameraCenterX = pCameraCenter.x;
            float cameraCenterY = pCameraCenter.y;

            float cameraDeltaX = cameraCenterX - mInitCameraCenter.x;
            // velocityX 0 moves the layer fully with the camera, and 1 leaves it at its origin.
            // Example: origin 0, camera moved 50, velocityX 0.4 gives targetX 30. The y term
            // subtracts, so the layer moves vertically against the camera.
            float targetX = mOriginPosition.x + cameraDeltaX * (1 - velocityX);
            transform.position = new Vector3(targetX,
                                             mOriginPosition.y - (cameraCenterY - mInitCameraCenter.y) * (1 - velocityY), mOriginPosition.z);

            int mObjectCount = mObjectList.Count;

            // Camera travel relative to the layer, in whole tiles. Continuing the example: |50 -
            // 30| = 20, and 20 / 19.2 floors to 1, so minTileIndex is 1.
            int minTileDistance = MathUtils.floorToInt(MathUtils.abs(cameraCenterX - mInitCameraCenter.x - targetX) / tileWidth);
            int minTileIndex = minTileDistance % mObjectCount;

            int targetDirection = cameraCenterX >= mInitCameraCenter.x ? 1 : -1;
            float deviation = mCameraDeviation * targetDirection;

            if (velocityX == 0)
            {
                deviation = -MathUtils.abs(deviation);
            }
            // Moving right with a nonzero deviation: 1 * 19.2 - 19.2 = 0, so the row starts at
            // local x 0.
            float checkPoint = minTileDistance * tileWidth * targetDirection + (deviation == 0 ? 0 : -tileWidth * targetDirection);
            for (int tileIndex = 0; tileIndex < mObjectCount; ++tileIndex)
            {
                // Tiles go one width apart from checkPoint in the travel direction, rotated by
                // minTileIndex, each 0.001 lower in z than the one before. Continuing the example:
                // tiles 1, 2, 3 and 0 land at local x 0, 19.2, 38.4 and 57.6.
                setPosition((minTileIndex + tileIndex) % mObjectCount, checkPoint, tileIndex * targetDirection, tileIndex);

                mObjectList[tileIndex].cullingCheck(pMinCamX, pMaxCamX);
            }
        }
    }

    class LayerTile
    {
        private List<SpriteRenderer> objectList;
        /// <summary>
        /// A parallel list holding each sprite's local position at collect time, which is added
        /// back as its offset on every setPosition.
        /// </summary>
        private List<Vector3> objectListPosition;

        public void collect(SpriteRenderer pTransform)
        {
            if (objectList == null)
            {
                objectList = new List<SpriteRenderer>();
                objectListPosition = new List<Vector3>();
            }

            objectList.Add(pTransform);
            objectListPosition.Add(pTransform.transform.localPosition);
        }

        public void setPosition(float pStartX, int pStep, float pTileWidth, int pZindex)
        {
            int count = objectList.Count;
            for (int cropCounter2 = 0; cropCounter2 < count; cropCounter2++)
            {
                SpriteRenderer cropObj = objectList[cropCounter2];
                Vector3 cropPosition = cropObj.transform.localPosition;
                cropObj.transform.localPosition = new Vector3(pStartX + pStep * pTileWidth, 0, -pZindex * 0.001f) + objectListPosition[cropCounter2];
            }
        }

        public void cullingCheck(float pMin, float pMax)
        {
            int count = objectList.Count;
            for (int cropCounter2 = 0; cropCounter2 < count; cropCounter2++)
            {
                SpriteRenderer sprite = objectList[cropCounter2];
                var position = sprite.transform.position;
                var spriteSize = UIHelper.getSpriteSize(sprite.sprite);
                // Treats position.x as the sprite's center, and a sprite that only touches an edge
                // counts as hidden. Example: with edges 0 and 10, a sprite 4 wide at x=12 spans 10
                // to 14 and is hidden.
                bool visible = !((position.x + spriteSize.x * 0.5f <= pMin) || (position.x - spriteSize.x * 0.5f >= pMax));
                UIHelper.setVisible(sprite, visible);
            }
        }
    }
}
