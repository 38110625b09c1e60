/*
 * Serializable trigger settings: a firing mode (attack start, end or animation curve), a
 * normalized value and an ID.
 */
using System;
namespace NORDEVEX
{
    [Serializable]
    public class AttackTrigger
    {
        public enum AttackTriggerMode
        {
            AttackStart,
            AttackEnd,
            AttackAnimationCurve
        }
        public AttackTriggerMode triggerMode;
        public float triggerNormalizedValue;

        public int triggerID;
    }
}
