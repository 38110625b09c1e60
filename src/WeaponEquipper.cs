using System.Collections.Generic;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace NORDEVEX
{
    /// <summary>On the hero: creates each equipped item's weapon under the hero, injected through the shared container.</summary>
    public class WeaponEquipper : MonoBehaviour
    {
        public List<InstancedItem> equippedItems = new List<InstancedItem>();

        private void Start()
        {
            var container = CoreLifetimeScope.SharedContainer;
            foreach (var item in equippedItems)
            {
                var weapon = container.Instantiate(((InventoryWeaponData)item.ItemData).weaponPrefab, transform);
                var player = weapon.GetComponent<ItemPlayerBase>();
                player.SetData(item);
                player.SetAnchorProvider(container.Resolve<IAnchorProvider>());
            }
        }
    }
}
