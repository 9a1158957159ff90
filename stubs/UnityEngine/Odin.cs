// Stand-in for Odin Inspector's attributes (namespace Sirenix.OdinInspector). They only shape the
// editor's inspector, so here they are plain attributes that do nothing; only those the game uses.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class PropertyOrderAttribute : Attribute
    {
        public float Order;
        public PropertyOrderAttribute() { }
        public PropertyOrderAttribute(float order) { Order = order; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public sealed class HorizontalGroupAttribute : Attribute
    {
        public string GroupID;
        public float Width;
        public HorizontalGroupAttribute(string group, float width = 0f) { GroupID = group; Width = width; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class HideLabelAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class LabelTextAttribute : Attribute
    {
        public string Text;
        public LabelTextAttribute(string text) { Text = text; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class LabelWidthAttribute : Attribute
    {
        public float Width;
        public LabelWidthAttribute(float width) { Width = width; }
    }

    /// <summary>Names the method the inspector calls when the value is edited there (never here).</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public sealed class OnValueChangedAttribute : Attribute
    {
        public string MethodName;
        public bool IncludeChildren;
        public OnValueChangedAttribute(string methodName, bool includeChildren = false) { MethodName = methodName; IncludeChildren = includeChildren; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class HideInEditorModeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class MinValueAttribute : Attribute
    {
        public double MinValue;
        public MinValueAttribute(double minValue) { MinValue = minValue; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class MaxValueAttribute : Attribute
    {
        public double MaxValue;
        public MaxValueAttribute(double maxValue) { MaxValue = maxValue; }
    }
}
