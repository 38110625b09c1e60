using System.Collections.Generic;
using UnityEngine;

namespace NORDEVEX
{
    public class InventoryWeaponData : ItemDataBase
    {
        public GameObject weaponPrefab;
        // Damage, AttackSpeed, Range ... by rarity, read by the weapon stat provider
        public List<TieredStatValue> baseStats = new List<TieredStatValue>();
        public List<TieredStatValue> secondaryStats = new List<TieredStatValue>();
    }
}
