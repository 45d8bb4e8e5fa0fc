using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorretix.Tests
{
    /// <summary>
    /// Each test starts on an empty scene, as the host would load one.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected SceneTest()
        {
            Engine.UnloadScene();
        }

        public void Dispose()
        {
            Engine.UnloadScene();
        }

        /// <summary>
        /// An inactive GameObject, so serialized fields can be set before Awake, as in a scene file.
        /// </summary>
        protected static GameObject NewInactive(string name)
        {
            var gameObject = new GameObject(name);
            gameObject.SetActive(false);
            return gameObject;
        }

        protected static void RunFrames(int count, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Step(deltaTime);
            }
        }
    }
}
