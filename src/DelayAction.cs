/*
 * Types for scheduling a callback after a delay. DelayActionKey identifies an entry by entity plus
 * target frame and has matching Equals, GetHashCode and operators, so it can serve as a dictionary
 * or set key. DelayAction stores the remaining time and the callback, and DelayActionValue adds an
 * Enable flag.
 */
using System;
using Unity.Entities;
namespace NORDEVEX
{
    /// <summary>
    /// Two keys are equal only if both the entity and frameHappen match; one entity scheduled on
    /// two frames gives two distinct keys.
    /// </summary>
    public readonly struct DelayActionKey: IEquatable<DelayActionKey>
    {
        public readonly Entity entity;
        public readonly int frameHappen;

        public DelayActionKey(Entity entity, int frameHappen)
        {
            this.entity = entity;
            this.frameHappen = frameHappen;
        }
        public bool Equals(DelayActionKey other)
        {
            return entity.Equals(other.entity) && frameHappen == other.frameHappen;
        }

        public override bool Equals(object obj)
        {
            return obj is DelayActionKey other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(entity, frameHappen);
        }
        public static bool operator ==(DelayActionKey left, DelayActionKey right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DelayActionKey left, DelayActionKey right)
        {
            return !left.Equals(right);
        }
    }

    public class DelayAction
    {
        public float remainingTime;

        public Action action;

        public DelayAction(float remainingTime, Action action)
        {
            this.remainingTime = remainingTime;
            this.action = action;
        }
    }
    public class DelayActionValue: DelayAction
    {
        public bool Enable { get; private set; }
        public DelayActionValue(float remainingTime, Action action) : base(remainingTime, action)
        {
            Enable = false;
        }

        /// <summary>
        /// Enable can only be switched on; nothing here sets it back to false.
        /// </summary>
        public void SetEnable()
        {
            Enable = true;
        }
    }
}
