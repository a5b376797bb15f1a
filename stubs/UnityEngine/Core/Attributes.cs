// Stand-in for the Unity engine (not Unity's code): attributes and small enums of the core.
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class HideInInspector : Attribute { }

public abstract class PropertyAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class SpaceAttribute : PropertyAttribute { }

/// <summary>
/// The text is dropped here, unlike Unity, which keeps it in a public header field.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }

/// <summary>
/// The bounds are dropped here, unlike Unity's public min and max fields.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

// Lower runs first.
[AttributeUsage(AttributeTargets.Class)]
public sealed class DefaultExecutionOrder : Attribute
{
    public int order { get; }
    public DefaultExecutionOrder(int order) { this.order = order; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    public Type m_Type0;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName { get; set; }
    public string menuName { get; set; }
}

public enum FindObjectsInactive { Exclude = 0, Include = 1 }

public enum Space { World = 0, Self = 1 }
