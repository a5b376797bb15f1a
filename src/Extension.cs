using System.Globalization;
using UnityEngine;

/// <summary>
/// Small helpers on engine types.
/// </summary>
public static class Extension
{
    /// <summary>
    /// Reads a Vector3 as Vector3.ToString writes it, e.g. "(1.00, 2.50, -3.00)".
    /// Throws FormatException for any other text.
    /// </summary>
    public static Vector3 ParseVector3(string text)
    {
        string[] parts = text.Trim().TrimStart('(').TrimEnd(')').Split(',');
        if (parts.Length != 3)
        {
            throw new System.FormatException($"Not a Vector3: \"{text}\"");
        }
        return new Vector3(
            float.Parse(parts[0], CultureInfo.InvariantCulture),
            float.Parse(parts[1], CultureInfo.InvariantCulture),
            float.Parse(parts[2], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The component of type T on the object, added when there is none.
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (component == null)
        {
            component = gameObject.AddComponent<T>();
        }
        return component;
    }

    /// <summary>
    /// Local position, rotation and scale back to identity.
    /// </summary>
    public static void Reset(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
