// Stand-in only: what the Unity engine and editor do around the scripts and that has no public
// API, namely running one frame of the player loop, unloading the scene, and setting a serialized
// field as the inspector would.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Playables;

namespace UnityEngine
{
    public static class Engine
    {
        // One frame of the loop: time, Start for new scripts, trigger messages, Update, animators,
        // then timelines, all in creation order.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;
            Time.unscaledTime += deltaTime;

            var components = Component.s_All.ToArray();
            foreach (var component in components)
            {
                if (component is MonoBehaviour behaviour && behaviour.m_Awoken && !behaviour.m_Started && behaviour.isActiveAndEnabled)
                {
                    behaviour.m_Started = true;
                    behaviour.Invoke("Start", null);
                }
            }
            Collider2D.SendTriggerMessages();
            foreach (var component in components)
            {
                if (component is MonoBehaviour behaviour && behaviour.m_Started && behaviour.isActiveAndEnabled)
                {
                    behaviour.Invoke("Update", null);
                }
            }
            foreach (var component in components)
            {
                if (component is Animator animator && animator.isActiveAndEnabled)
                {
                    animator.Update(deltaTime);
                }
            }
            foreach (var component in components)
            {
                if (component is PlayableDirector director && director.isActiveAndEnabled)
                {
                    director.Tick(deltaTime);
                }
            }
        }

        // Destroys every object of the scene and restarts the clock, as loading an empty scene would.
        public static void UnloadScene()
        {
            foreach (var gameObject in GameObject.s_Scene.ToArray())
            {
                if (gameObject.transform.parent == null)
                {
                    Object.Destroy(gameObject);
                }
            }
            Time.time = 0f;
            Time.unscaledTime = 0f;
        }

        // Sets a serialized field (or the backing field of a [field: SerializeField] property) by
        // its name, as the inspector does.
        public static void SetField(object target, string fieldName, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    ?? type.GetField("<" + fieldName + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new KeyNotFoundException(fieldName);
        }
    }
}
