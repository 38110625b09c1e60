/*
 * Tag wrapper; InstancedItem.HasTag compares tags by this int value.
 */
using System;

namespace NORDEVEX
{
    [Serializable]
    public class ItemTag
    {
        public int value;
    }
}
