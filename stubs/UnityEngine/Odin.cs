// Stand-in for Odin Inspector's attributes (namespace Sirenix.OdinInspector). They only shape the
// editor's inspector, so here they are plain attributes that do nothing; only those the game uses.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Each constructor here discards its argument, unlike Odin, whose attributes keep theirs in
    /// public fields, such as the order, for the inspector to read.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)] public sealed class PropertyOrderAttribute : Attribute { public PropertyOrderAttribute(float order) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class HorizontalGroupAttribute : Attribute { public HorizontalGroupAttribute(string group) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideLabelAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class LabelTextAttribute : Attribute { public LabelTextAttribute(string text) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class LabelWidthAttribute : Attribute { public LabelWidthAttribute(float width) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class OnValueChangedAttribute : Attribute { public OnValueChangedAttribute(string methodName) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInEditorModeAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class MinValueAttribute : Attribute { public MinValueAttribute(double minValue) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class MaxValueAttribute : Attribute { public MaxValueAttribute(double maxValue) { } }
}
