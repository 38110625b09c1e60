// Stand-in for the authoring MonoBehaviour that Unity Entities generates for a [GenerateAuthoringComponent]
// component: only what this project calls.
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>Stand-in only: adds its boxed IComponentData value to the entity on conversion.</summary>
    public class ComponentDataAuthoring : MonoBehaviour, IConvertGameObjectToEntity
    {
        public object value;

        public void Convert(Entity entity, EntityManager dstManager, GameObjectConversionSystem conversionSystem)
        {
            if (value is IComponentData)
                dstManager.AddComponentBoxed(entity, value);
        }
    }
}
