using UnityEngine;

namespace Dorretix
{
    /// <summary>
    /// Shows the field in the inspector only while the named member is true.
    /// </summary>
    public class ConditionalShowAttribute : PropertyAttribute
    {
        public ConditionalShowAttribute(string conditionalSourceField)
        {
            ConditionalSourceField = conditionalSourceField;
        }

        public string ConditionalSourceField { get; }
    }
}
