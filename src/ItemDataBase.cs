/*
 * Shared item asset; its serialized id and tag list are exposed read-only, and InstancedItem
 * merges these tags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NORDEVEX
{
    public class ItemDataBase : ScriptableObject
    {
        [SerializeField] private int itemID;
        [SerializeField] private List<ItemTag> itemTags = new List<ItemTag>();

        public int ItemID => itemID;
        public List<ItemTag> ItemTags => itemTags;
    }
}
