/*
 * Serializable pair of stat id and value, found by id in InstancedItem.
 */
using System;

namespace NORDEVEX
{
    [Serializable]
    public class ItemPowerUp
    {
        public ItemStatID itemStatID;
        public float value;
    }
}
