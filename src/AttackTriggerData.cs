/*
 * Position, direction and slash rotation passed along with an attack trigger.
 */
using UnityEngine;
namespace NORDEVEX
{
    public class AttackTriggerData
    {
        public Vector3 attackPosition;
        public Vector3 attackDirection;

        public Quaternion slashRotation;
    }
}
