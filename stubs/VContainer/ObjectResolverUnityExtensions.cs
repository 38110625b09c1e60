// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace VContainer.Unity
{
    public static class ObjectResolverUnityExtensions
    {
        // Every MonoBehaviour of the object and its children, active or not.
        public static void InjectGameObject(this IObjectResolver resolver, GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                resolver.Inject(behaviour);
        }

        public static GameObject Instantiate(this IObjectResolver resolver, GameObject prefab, Transform parent, bool worldPositionStays = false)
        {
            return Spawn(resolver, prefab, () => Object.Instantiate(prefab, parent, worldPositionStays), g => g);
        }

        // The prefab is deactivated while cloning so the clone is injected before its Awake runs.
        private static T Spawn<T>(IObjectResolver resolver, GameObject prefab, Func<T> instantiate, Func<T, GameObject> objectOf)
        {
            bool wasActive = prefab.activeSelf;
            if (wasActive) prefab.SetActive(false);
            T clone;
            try
            {
                clone = instantiate();
            }
            finally
            {
                if (wasActive) prefab.SetActive(true);
            }
            var cloneObject = objectOf(clone);
            resolver.InjectGameObject(cloneObject);
            if (wasActive) cloneObject.SetActive(true);
            return clone;
        }
    }
}
