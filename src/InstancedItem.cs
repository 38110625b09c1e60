/*
 * Per-instance item record. Tags are merged from the shared item data and from this instance, and
 * intrinsic stats are looked up by stat id.
 */
using System;
using System.Collections.Generic;

namespace NORDEVEX
{
    /// <summary>
    /// One owned item: its data, rarity and instance id, with the power-ups, intrinsic stats and
    /// tags of this instance.
    /// </summary>
    [Serializable]
    public class InstancedItem
    {
        public ItemDataBase ItemData;
        public Rarity Rarity;
        public int InstanceID;
        public List<ItemPowerUp> PowerUps = new List<ItemPowerUp>();
        public List<DynamicPowerUpResolverBase> DynamicPowerUps = new List<DynamicPowerUpResolverBase>();
        public DynamicSecondaryDamageData DynamicSecondaryDamageData;
        public List<ItemPowerUp> IntrinsicStats = new List<ItemPowerUp>();
        public List<ItemTag> Tags = new List<ItemTag>();

        public bool GetIntrinsicStat(ItemStatID id, out float value)
        {
            // The first non-null stat with a matching id wins; a null list or no match gives value
            // 0 and false.
            var stat = IntrinsicStats?.Find(s => s != null && s.itemStatID == id);
            value = stat?.value ?? 0f;
            return stat != null;
        }

        public List<ItemTag> ListTag()
        {
            var tags = new List<ItemTag>();
            if (ItemData != null && ItemData.ItemTags != null)
            {
                tags.AddRange(ItemData.ItemTags);
            }

            if (Tags != null)
            {
                tags.AddRange(Tags);
            }

            // Null entries from either source are dropped, and duplicates are kept.
            tags.RemoveAll(t => t == null);
            return tags;
        }

        public bool HasTag(ItemTag tag)
        {
            // Tags match by their int value, not by reference, so two tag objects with value 3
            // count as equal; a null tag is never found. Each call builds a fresh merged list.
            return tag != null && ListTag().Exists(t => t.value == tag.value);
        }
    }
}
