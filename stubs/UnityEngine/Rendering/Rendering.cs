// Stand-in for Unity's cameras, canvases and renderers: they hold their state and draw nothing; Camera maps screen<->world orthographically.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// These types only hold the values set on them; Camera's screen-world mapping is the one
    /// computed behaviour, and RectTransformUtility reuses it when given a camera.
    /// </summary>
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                return SceneData.allSceneObjects().Where(go => go.activeInHierarchy && go.tag == "MainCamera")
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// Unlike Unity, the mapping ignores orthographic and the camera's rotation and scales
        /// pixels by 2 * orthographicSize / Screen.height around the camera: with size 5, screen
        /// (540, 960) gives the camera's own x and y, and each pixel is about 0.0052 units.
        /// </summary>
        float unitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }
        public Vector3 ScreenToWorldPoint(Vector3 pPosition)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (pPosition.x - Screen.width / 2f) * unitsPerPixel, p.y + (pPosition.y - Screen.height / 2f) * unitsPerPixel, p.z + pPosition.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 pPosition)
        {
            Vector3 p = transform.position;
            return new Vector3((pPosition.x - p.x) / unitsPerPixel + Screen.width / 2f, (pPosition.y - p.y) / unitsPerPixel + Screen.height / 2f, pPosition.z - p.z);
        }
        // A ray from the screen point straight into the scene (orthographic).
        public Ray ScreenPointToRay(Vector3 pPosition)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(pPosition.x, pPosition.y, 0f)), transform.rotation * new Vector3(0f, 0f, 1f));
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material mMaterial;
        // Like Unity, a renderer always has a material to tint (its own instance).
        public Material material { get { return mMaterial ?? (mMaterial = new Material((Shader)null)); } set { mMaterial = value; } }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] mPositions = new Vector3[2];
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int positionCount
        {
            get { return mPositions.Length; }
            set { System.Array.Resize(ref mPositions, System.Math.Max(0, value)); }
        }
        public void SetPositions(Vector3[] pPositions)
        {
            for (int i = 0; i < pPositions.Length && i < mPositions.Length; i++) mPositions[i] = pPositions[i];
        }
    }

    public sealed class TrailRenderer : Renderer { }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    // Draws nothing (editor-only in Unity).
    public static class Gizmos
    {
        public static void DrawLine(Vector3 pFrom, Vector3 pTo) { }
        public static void DrawCube(Vector3 pCenter, Vector3 pSize) { }
    }

    public static class RectTransformUtility
    {
        // With no camera (overlay canvas) screen points are world points; with one they go through Camera.ScreenToWorldPoint.
        public static bool RectangleContainsScreenPoint(RectTransform pRect, Vector2 pScreenPoint, Camera pCamera = null)
        {
            Vector3 world = pCamera == null ? (Vector3)pScreenPoint : pCamera.ScreenToWorldPoint(pScreenPoint);
            Vector3 local = pRect.InverseTransformPoint(world);
            Rect r = pRect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }
    }
}
