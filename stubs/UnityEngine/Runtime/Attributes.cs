// Stand-in for Unity's script attributes (inspector hints are stored only; SerializeField/RequireComponent are honoured).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Each attribute only stores the arguments it is given, with the targets and multiplicity
    /// Unity allows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string pHeader) { header = pHeader; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float pMin, float pMax) { min = pMin; max = pMax; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float pHeight) { height = pHeight; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    // Honoured by AddComponent: the required components are added first (RectTransform replaces Transform).
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;
        public RequireComponent(Type pRequired) { m_Type0 = pRequired; }
        public RequireComponent(Type pRequired, Type pRequired2) { m_Type0 = pRequired; m_Type1 = pRequired2; }
        public RequireComponent(Type pRequired, Type pRequired2, Type pRequired3) { m_Type0 = pRequired; m_Type1 = pRequired2; m_Type2 = pRequired3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    public class UnityException : Exception
    {
        public UnityException(string pMessage) : base(pMessage) { }
    }
}
