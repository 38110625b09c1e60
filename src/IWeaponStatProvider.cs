/*
 * Contract through which a weapon reads its stats from its owner and reports back to it. Each stat
 * getter takes the weapon data and rarity, and most also take the owned item instance, so that one
 * owned copy can differ from another of the same data and rarity. The owner also supplies the
 * mounting slot and the item's power-up lists, and receives status changes and action begin and
 * end calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NORDEVEX
{
    public interface IWeaponStatProvider
    {
        bool IsCombatReady { get; }
        CharacterStat CharacterStat { get; }
        float GetWeaponDamage(InventoryWeaponData data, Rarity rarity, InstancedItem item);
        float GetWeaponSecondDamage(InventoryWeaponData data, Rarity rarity, InstancedItem item);
        float GetWeaponAttackSpeed(InventoryWeaponData data, Rarity rarity, InstancedItem item);
        float GetWeaponAttackSecondarySpeed(InventoryWeaponData data, Rarity rarity, InstancedItem item);
        float GetWeaponRange(InventoryWeaponData data, Rarity rarity, InstancedItem item);
        /// <summary>
        /// Knockback takes no item instance, so only data and rarity can vary it; the same holds
        /// for the target finding delay.
        /// </summary>
        float GetWeaponKnockback(InventoryWeaponData data, Rarity rarity);
        float GetWeaponCritChance(InventoryWeaponData data, Rarity rarity, InstancedItem item);
        float GetWeaponCritModifier(InventoryWeaponData data, Rarity rarity, InstancedItem item);
        float GetWeaponLifeStealChance(InventoryWeaponData data, Rarity rarity, InstancedItem item);
        /// <summary>
        /// Pierce damage reduction depends on the item instance alone.
        /// </summary>
        float GetWeaponPierceDamageReduce(InstancedItem item);
        float GetWeaponAreaOfEffect(InventoryWeaponData data, Rarity rarity, InstancedItem item);
        float GetWeaponTargetFindingDelay(InventoryWeaponData data, Rarity rarity);
        Transform GetMountingSlot(InstancedItem item);
        /// <summary>
        /// Both lists come back through out parameters rather than as a return value.
        /// </summary>
        void GetWeaponPowerUps(InstancedItem item, out List<ItemPowerUp> powerUps, out List<DynamicPowerUpResolverBase> dynamicPowerUps);
        void ItemPlayStatusChanged(InstancedItem item, ItemPlayStatus status);
        void ItemActionBegin(InstancedItem item);
        void ItemActionEnd(InstancedItem item);
    }
}
