// Stand-in for Unity's core services (Time, Debug, Application, JsonUtility, Input, Touch, exposed
// references and the inspector attributes). JSON hands on to System.Text.Json. Not Unity's code;
// written from what the project calls.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        // A folder the host can write to, standing in for the build's StreamingAssets folder.
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static event Action quitting;

        /// <summary>
        /// Sends OnApplicationQuit to each live MonoBehaviour and raises quitting, then returns
        /// with the process still running, whereas a Unity player shuts down.
        /// </summary>
        public static void Quit()
        {
            foreach (var component in Component.s_All.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.IsAlive)
                {
                    behaviour.Invoke("OnApplicationQuit", null);
                }
            }
            quitting?.Invoke();
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json writes public properties and public fields but not private
        /// [SerializeField] fields, while Unity's JsonUtility writes public and [SerializeField]
        /// fields and no properties; FromJson maps the same way.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), s_Options);
        public static object FromJson(string json, Type type) => JsonSerializer.Deserialize(json, type, s_Options);
    }

    public struct Touch
    {
        public int fingerId { get; set; }
    }

    public static class Input
    {
        private static Touch[] s_Touches = new Touch[0];

        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];

        // Stand-in only: the touch screen is a device, so the host says what it reports.
        public static void SetTouches(params Touch[] touches) => s_Touches = touches;
    }

    public struct PropertyName
    {
        private readonly string m_Name;

        public PropertyName(string name)
        {
            m_Name = name;
        }

        public static implicit operator PropertyName(string name) => new PropertyName(name);
        public override string ToString() => m_Name;
    }

    public interface IExposedPropertyTable
    {
        void SetReferenceValue(PropertyName id, Object value);
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                var value = resolver.GetReferenceValue(exposedName, out bool idValid);
                if (idValid)
                {
                    return value as T;
                }
            }
            return defaultValue as T;
        }
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public readonly float min;
        public readonly float max;
    }

    public sealed class SpaceAttribute : PropertyAttribute
    {
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public Type m_Type0;
    }
}
