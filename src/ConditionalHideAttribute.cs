using UnityEngine;

namespace Dorretix
{
    /// <summary>
    /// Hides the field in the inspector while the named member is false.
    /// </summary>
    public class ConditionalHideAttribute : PropertyAttribute
    {
        public ConditionalHideAttribute(string conditionalSourceField)
        {
            ConditionalSourceField = conditionalSourceField;
        }

        public string ConditionalSourceField { get; }
    }
}
