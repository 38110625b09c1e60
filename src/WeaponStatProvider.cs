/*
 * Each getter starts from BaseStat, which is the tier value for the rarity or else a fallback, and
 * ItemStat adds the item's matching power-ups. Damage and range are then multiplied by HeroBonus,
 * the attack-speed cooldown is divided by it, and crit chance gets the hero's percentage added as
 * a fraction. Knockback and target-finding delay skip power-ups and hero bonuses. The play-status
 * and in-action maps are keyed by InstanceID, and each call overwrites the entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>
    /// Weapon stats from the item's tiered base stats for its rarity, plus the item's power-ups of the same stat
    /// (flat) and the hero's bonus stats (percentages). Keeps each item's play status and action state.
    /// </summary>
    public class WeaponStatProvider : IWeaponStatProvider
    {
        /// <summary>
        /// Returned when the data is null or its tiers lack TargetFindingDelay.
        /// </summary>
        private const float DefaultTargetFindingDelay = 0.2f;

        private readonly Hero _hero;
        private readonly Dictionary<int, ItemPlayStatus> _playStatus = new Dictionary<int, ItemPlayStatus>();
        private readonly Dictionary<int, bool> _inAction = new Dictionary<int, bool>();

        public WeaponStatProvider(Hero hero)
        {
            _hero = hero;
        }

        /// <summary>
        /// False while the hero is dead, even if the hero reports combat readiness.
        /// </summary>
        public bool IsCombatReady => _hero.IsCombatReady && !_hero.IsHeroDead;

        public CharacterStat CharacterStat => _hero.CharacterStat;

        public float GetWeaponDamage(InventoryWeaponData data, Rarity rarity, InstancedItem item)
        {
            // Example: base 10, one +2 damage power-up and a hero bonus of 50 give (10 + 2) * 1.5
            // = 18.
            return ItemStat(data, rarity, item, ItemStatID.Damage, 0f) * HeroBonus(PowerUpStatID.DAMAGE_BONUS);
        }

        public float GetWeaponSecondDamage(InventoryWeaponData data, Rarity rarity, InstancedItem item)
        {
            // A SecondDamage entry in secondaryStats wins; otherwise the lookup falls back to
            // baseStats with 0. Power-ups are added either way.
            if (data != null && data.secondaryStats.GetKeyedTieredValue(rarity, ItemStatID.SecondDamage, out var value))
            {
                return value + PowerUps(item, ItemStatID.SecondDamage);
            }
            return ItemStat(data, rarity, item, ItemStatID.SecondDamage, 0f);
        }

        // The cooldown in seconds; the hero's attack speed bonus shortens it.
        public float GetWeaponAttackSpeed(InventoryWeaponData data, Rarity rarity, InstancedItem item)
        {
            // Example: a cooldown of 1.0 with a 25 percent bonus gives 1.0 / 1.25 = 0.8.
            return ItemStat(data, rarity, item, ItemStatID.AttackSpeed, 0f) / HeroBonus(PowerUpStatID.ATTACK_SPEED_BONUS);
        }

        public float GetWeaponAttackSecondarySpeed(InventoryWeaponData data, Rarity rarity, InstancedItem item)
        {
            return ItemStat(data, rarity, item, ItemStatID.SecondaryAttackSpeed, 0f);
        }

        public float GetWeaponRange(InventoryWeaponData data, Rarity rarity, InstancedItem item)
        {
            return ItemStat(data, rarity, item, ItemStatID.Range, 0f) * HeroBonus(PowerUpStatID.RANGE_BONUS);
        }

        public float GetWeaponKnockback(InventoryWeaponData data, Rarity rarity)
        {
            return BaseStat(data, rarity, ItemStatID.Knockback, 0f);
        }

        public float GetWeaponCritChance(InventoryWeaponData data, Rarity rarity, InstancedItem item)
        {
            // Additive, not scaled: an item chance of 0.05 plus a hero bonus of 10 gives 0.15.
            return ItemStat(data, rarity, item, ItemStatID.CritChance, 0f) + _hero.CharacterStat.GetStatByID(PowerUpStatID.CRIT_CHANCE_BONUS) / 100f;
        }

        public float GetWeaponCritModifier(InventoryWeaponData data, Rarity rarity, InstancedItem item)
        {
            // With no tier value the modifier starts at 1 before power-ups are added.
            return ItemStat(data, rarity, item, ItemStatID.CritModifier, 1f);
        }

        public float GetWeaponLifeStealChance(InventoryWeaponData data, Rarity rarity, InstancedItem item)
        {
            return ItemStat(data, rarity, item, ItemStatID.LifeSteal, 0f);
        }

        public float GetWeaponPierceDamageReduce(InstancedItem item)
        {
            // Data and rarity come from the item itself; if ItemData is not an
            // InventoryWeaponData, the cast gives null and only power-ups count.
            return ItemStat(item.ItemData as InventoryWeaponData, item.Rarity, item, ItemStatID.PierceDamageReduction, 0f);
        }

        public float GetWeaponAreaOfEffect(InventoryWeaponData data, Rarity rarity, InstancedItem item)
        {
            return ItemStat(data, rarity, item, ItemStatID.AreaOfEffect, 0f);
        }

        public float GetWeaponTargetFindingDelay(InventoryWeaponData data, Rarity rarity)
        {
            return BaseStat(data, rarity, ItemStatID.TargetFindingDelay, DefaultTargetFindingDelay);
        }

        // The slot at the item's index among the hero's equipped items, else the first slot.
        public Transform GetMountingSlot(InstancedItem item)
        {
            var slots = _hero.MountingSlots;
            // No slots at all gives null rather than a fallback slot.
            if (slots == null || slots.Count == 0)
            {
                return null;
            }

            var equipper = _hero.GetComponent<WeaponEquipper>();
            var index = equipper ? equipper.equippedItems.IndexOf(item) : -1;
            // Example: with three equipped items and two slots, the third item has index 2, beyond
            // the slots, so it gets slots[0]; so does an item not in the list, or any item on a
            // hero without a WeaponEquipper.
            return index >= 0 && index < slots.Count ? slots[index] : slots[0];
        }

        public void GetWeaponPowerUps(InstancedItem item, out List<ItemPowerUp> powerUps, out List<DynamicPowerUpResolverBase> dynamicPowerUps)
        {
            // A non-null list is the item's own, so changes by the caller reach the item; a null
            // list is replaced by a new empty one on each call.
            powerUps = item.PowerUps ?? new List<ItemPowerUp>();
            dynamicPowerUps = item.DynamicPowerUps ?? new List<DynamicPowerUpResolverBase>();
        }

        public void ItemPlayStatusChanged(InstancedItem item, ItemPlayStatus status)
        {
            _playStatus[item.InstanceID] = status;
            // The game shows this on the HUD.
            Debug.Log("weapon " + (item.ItemData != null ? item.ItemData.name : item.InstanceID.ToString()) + " " + status);
        }

        public void ItemActionBegin(InstancedItem item)
        {
            _inAction[item.InstanceID] = true;
        }

        public void ItemActionEnd(InstancedItem item)
        {
            _inAction[item.InstanceID] = false;
        }

        private static float BaseStat(InventoryWeaponData data, Rarity rarity, ItemStatID id, float fallback)
        {
            // Null data or a failed tier lookup gives the fallback.
            return data != null && data.baseStats.GetKeyedTieredValue(rarity, id, out var value) ? value : fallback;
        }

        private static float ItemStat(InventoryWeaponData data, Rarity rarity, InstancedItem item, ItemStatID id, float fallback)
        {
            return BaseStat(data, rarity, id, fallback) + PowerUps(item, id);
        }

        private static float PowerUps(InstancedItem item, ItemStatID id)
        {
            var sum = 0f;
            // A null item or power-up list sums to 0; null entries are skipped, and repeated
            // matches each add their value.
            if (item?.PowerUps != null)
            {
                foreach (var powerUp in item.PowerUps)
                {
                    if (powerUp != null && powerUp.itemStatID == id)
                    {
                        sum += powerUp.value;
                    }
                }
            }
            return sum;
        }

        // 1 plus the hero's percentage bonus of that stat.
        private float HeroBonus(PowerUpStatID id)
        {
            // Example: a stat of 20 gives 1.2, and 0 gives 1, which leaves the stat unchanged.
            return 1f + _hero.CharacterStat.GetStatByID(id) / 100f;
        }
    }
}
