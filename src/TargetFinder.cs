using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NORDEVEX
{
    /// <summary>Picks a weapon's target among the enemies the proximity provider finds around the hero.</summary>
    public class TargetFinder
    {
        private const int SearchCount = 10;

        private readonly AimingMode _aimingMode;
        private readonly IProximityProvider _proximityProvider;
        private GetTargetPolicyMode _policyMode;
        private bool _keepLastTarget;
        private bool _preferNearest = true;
        private Target? _lastTarget;
        private Target[] _lastResults = new Target[0];

        public TargetFinder(AimingMode aimingMode, IProximityProvider proximityProvider)
        {
            _aimingMode = aimingMode;
            _proximityProvider = proximityProvider;
        }

        public void SetModeGetTargetPolicy(GetTargetPolicyMode policyMode)
        {
            _policyMode = policyMode;
        }

        public void SetFocusPolicy(bool keepLastTarget)
        {
            _keepLastTarget = keepLastTarget;
        }

        public void SetFocusNearestPlayerChance(bool preferNearest)
        {
            _preferNearest = preferNearest;
        }

        /// <summary>
        /// A priority spot in range when the policy uses them; else the kept last target while it is
        /// still in range; else the nearest enemy (a random one in PreferNearest mode without the
        /// nearest preference).
        /// </summary>
        public Target? FindInitialTarget(int priority, float minRange = 0f, float range = float.MaxValue)
        {
            var hero = _proximityProvider.HeroPosition;
            if (_policyMode == GetTargetPolicyMode.PrioritySpotFirst && _proximityProvider.TryGetPrioritySpot(priority, out var spot))
            {
                var distance = math.distance(hero.toPinnedY(), spot.toPinnedY());
                if (distance >= minRange && distance <= range)
                {
                    return new Target(spot, Entity.Null);
                }
            }

            var targets = Search(hero, minRange, range);
            if (targets.Length == 0)
            {
                _lastTarget = null;
                return null;
            }
            if (_keepLastTarget && _lastTarget.HasValue)
            {
                foreach (var target in targets)
                {
                    if (target.entity == _lastTarget.Value.entity)
                    {
                        _lastTarget = target;
                        return target;
                    }
                }
            }
            var pickRandom = _aimingMode == AimingMode.PreferNearest && !_preferNearest;
            _lastTarget = pickRandom ? targets[Random.Range(0, targets.Length)] : targets[0];
            return _lastTarget;
        }

        /// <summary>The nearest enemy in range whose direction from the hero lies within the arc (radians) around the direction to position.</summary>
        public Target? FindNearTarget(int priority, float minRange, float range, Vector3 position, float arc)
        {
            var hero = _proximityProvider.HeroPosition;
            var aim = (position - (Vector3)hero).ToPinnedY();
            foreach (var target in Search(hero, minRange, range))
            {
                var direction = ((Vector3)(target.position - hero)).ToPinnedY();
                if (Vector3.Angle(aim, direction) * Mathf.Deg2Rad <= arc * 0.5f)
                {
                    return target;
                }
            }
            return null;
        }

        /// <summary>Another enemy from the last search than the one at position (picked at random), else position.</summary>
        public Vector3 FindCachedTarget(Vector3 position)
        {
            var others = System.Array.FindAll(_lastResults, x => math.distancesq(x.position.toPinnedY(), ((float3)position).toPinnedY()) > 0.01f);
            return others.Length > 0 ? (Vector3)others[Random.Range(0, others.Length)].position : position;
        }

        private Target[] Search(float3 hero, float minRange, float range)
        {
            var found = _proximityProvider.NearestTargetsAroundLocation(hero, minRange, range, SearchCount);
            _lastResults = found.ToArray();
            found.Dispose();
            return _lastResults;
        }
    }
}
