using Unity.Entities;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>
    /// Sits on a melee weapon prefab used with StandardMeleeWeapon.useWeaponController: owns the
    /// visible model, its material and the attack entity.
    /// </summary>
    public class MeleeWeaponController : MonoBehaviour
    {
        [SerializeField] private GameObject model;
        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private bool handleWeaponVisiblity;
        [SerializeField] private bool useAttackCurve;
        [SerializeField] private VectorStream3 attackCurve;

        private StandardMeleeWeapon _weapon;
        private BlobAssetStore _blobAssetStore;
        private Vector3 _modelLocalPosition;
        private Quaternion _modelLocalRotation;

        public bool HandleWeaponVisiblity => handleWeaponVisiblity;
        public bool UseAttackCurve => useAttackCurve;
        public Transform ModelTransform => model ? model.transform : transform;

        private void Awake()
        {
            _modelLocalPosition = ModelTransform.localPosition;
            _modelLocalRotation = ModelTransform.localRotation;
        }

        private void OnDestroy()
        {
            _blobAssetStore?.Dispose();
        }

        public void SetUp(StandardMeleeWeapon weapon)
        {
            _weapon = weapon;
        }

        public Material CreateWeaponMaterial()
        {
            return GetComponentInChildren<Renderer>().material;
        }

        /// <summary>
        /// Converts the attack prefab into the default world; the Prefab tag is removed so the
        /// entity takes part in queries once enabled.
        /// </summary>
        public Entity CreateAttackEntity()
        {
            _blobAssetStore = new BlobAssetStore();
            var world = World.DefaultGameObjectInjectionWorld;
            var settings = GameObjectConversionSettings.FromWorld(world, _blobAssetStore);
            var entity = GameObjectConversionUtility.ConvertGameObjectHierarchy(attackPrefab, settings);
            world.EntityManager.RemoveComponent<Prefab>(entity);
            return entity;
        }

        public void SetWeaponVisibility(bool visible)
        {
            if (model)
            {
                model.SetActive(visible);
            }
        }

        public void ResetState()
        {
            ModelTransform.localPosition = _modelLocalPosition;
            ModelTransform.localRotation = _modelLocalRotation;
        }

        /// <summary>Moves the model to the attack curve's point at t, placed by the slash matrix.</summary>
        public void UpdateWeaponTransformOnCurve(float t, Matrix4x4 xTrans)
        {
            if (attackCurve != null && attackCurve.points.Count > 0)
            {
                ModelTransform.position = xTrans.MultiplyPoint3x4(attackCurve.Sample(t));
            }
        }
    }
}
