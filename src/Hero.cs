/*
 * A scene component that holds the hero's serialized state and exposes it read-only through the
 * interfaces it implements. The list properties return the stored lists themselves, not copies, so
 * AnchorProvider adds new anchor points straight into anchorPoints. A hero starts alive and combat
 * ready unless the scene sets otherwise.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>The hero: alive and combat state, status values, stats, mounting slots and anchor points.</summary>
    public class Hero : MonoBehaviour, IHeroSystemStat, ICharacterStatProvider, ICharacterActor, IHeroPositionProvider
    {
        [SerializeField] private bool isDead;
        [SerializeField] private bool combatReady = true;
        [SerializeField] private float curseStatusDuration;
        [SerializeField] private float curseStatusDamageBaseRatio;
        // x: duration, y: value
        [SerializeField] private float2 lambStatusData;
        [SerializeField] private CharacterStat characterStat = new CharacterStat();
        [SerializeField] private List<Transform> mountingSlots = new List<Transform>();
        [SerializeField] private List<Transform> anchorPoints = new List<Transform>();

        public bool IsHeroDead => isDead;
        public bool IsCombatReady => combatReady;
        public CharacterStat CharacterStat => characterStat;
        public float GetCurseStatusDuration => curseStatusDuration;
        public float GetCurseStatusDamageBaseRatio => curseStatusDamageBaseRatio;
        public float2 GetLambStatusData => lambStatusData;
        public List<Transform> MountingSlots => mountingSlots;
        public List<Transform> AnchorPoints => anchorPoints;
    }
}
