using System;

namespace IdleDefense.Utilities.Inspector
{
    /// <summary>
    /// Marks a parameterless method that the inspector offers as a button (a test hook).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
    }

    /// <summary>
    /// Draws a titled separator line above a field in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SeparatorAttribute : Attribute
    {
        public readonly string title;

        public SeparatorAttribute(string pTitle)
        {
            title = pTitle;
        }
    }
}
