using UnityEngine;

namespace Dorretix
{
    /// <summary>
    /// Shows a serialized property under its property name rather than its backing field's.
    /// </summary>
    public class ShowPropertyNameAttribute : PropertyAttribute
    {
    }
}
