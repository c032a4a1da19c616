// Plain stand-in for the Odin Inspector attributes (Sirenix.OdinInspector), which can't be had here.
using System;

namespace Sirenix.OdinInspector
{
    public enum ObjectFieldAlignment { Left, Center, Right }

    public class LabelTextAttribute : Attribute { public string Text; public LabelTextAttribute(string text) => Text = text; }
    public class BoxGroupAttribute : Attribute { public string GroupID; public BoxGroupAttribute(string group) => GroupID = group; }
    public class VerticalGroupAttribute : Attribute { public string GroupID; public VerticalGroupAttribute(string group) => GroupID = group; }
    /// <summary>
    /// Takes only group and width; Odin's constructor also takes margins and order.
    /// </summary>
    public class HorizontalGroupAttribute : Attribute
    {
        public string GroupID; public float Width, LabelWidth;
        public HorizontalGroupAttribute(string group, float width = 0) { GroupID = group; Width = width; }
    }
    public class HideLabelAttribute : Attribute { }
    public class AssetsOnlyAttribute : Attribute { }
    public class MinValueAttribute : Attribute { public double MinValue; public MinValueAttribute(double min) => MinValue = min; }
    public class PreviewFieldAttribute : Attribute
    {
        public float Height; public ObjectFieldAlignment Alignment;
        public PreviewFieldAttribute(float height, ObjectFieldAlignment alignment) { Height = height; Alignment = alignment; }
    }
}
