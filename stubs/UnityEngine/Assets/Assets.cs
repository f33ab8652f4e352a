// Stand-in for Unity's asset types (ScriptableObject, TextAsset, Sprite, Material, Shader, AudioClip): stored values only.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type pType)
        {
            var so = (ScriptableObject)Activator.CreateInstance(pType, true);
            so.awake();
            return so;
        }
        // Like Unity, a new ScriptableObject hears Awake and OnEnable.
        internal void awake()
        {
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m != null) Lifecycle.call(this, m);
            }
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] mBytes;

        public TextAsset() : this("") { }
        public TextAsset(string pText) { mBytes = Encoding.UTF8.GetBytes(pText ?? ""); }
        internal TextAsset(byte[] pBytes) { mBytes = pBytes; }
        public string text { get { return Encoding.UTF8.GetString(mBytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return mBytes; } }
        public override string ToString() { return text; }
    }

    public class Sprite : Object
    {
        // A placeholder holds no pixels: it keeps the 100x100 of a new UI image, so SetNativeSize leaves its image touchable.
        public Rect rect { get; internal set; } = new Rect(0f, 0f, 100f, 100f);
        // In world units at Unity's default 100 pixels per unit, centred on the pivot.
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f)); } }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

        public static Shader Find(string pName)
        {
            if (!sShaders.TryGetValue(pName, out Shader s)) sShaders[pName] = s = new Shader { name = pName };
            return s;
        }
    }

    // Float properties are stored by name and read back; nothing is drawn.
    public class Material : Object
    {
        readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();

        Material() { }
        public Material(Shader pShader) { shader = pShader; name = pShader == null ? "" : pShader.name; }

        public Shader shader { get; private set; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string pName, float pValue) { mFloats[pName] = pValue; }
        public float GetFloat(string pName) { return mFloats.TryGetValue(pName, out float v) ? v : 0f; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }
}
