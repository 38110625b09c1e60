// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>Converts its object into the default world when it awakes.</summary>
    public class ConvertToEntity : MonoBehaviour
    {
        public enum Mode { ConvertAndDestroy = 0 }

        public Mode ConversionMode;

        void Awake()
        {
            var world = World.DefaultGameObjectInjectionWorld;
            GameObjectConversionUtility.ConvertGameObjectHierarchy(gameObject,
                GameObjectConversionSettings.FromWorld(world, new BlobAssetStore()));
            if (ConversionMode == Mode.ConvertAndDestroy)
                Destroy(gameObject);
        }
    }
}
