/*
 * OnTrailConfigure supplies the pose source. OnTrailActivate and OnTrailStop flip a flag and
 * ignore repeats, so each state change logs once. While on, OnTrailUpdate copies the pose again on
 * every call, ignoring its state and progress.
 */
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>
    /// A weapon trail driven from the weapon's WeaponTrailInfo: while on, its trail transform (if
    /// set) follows the trail pose.
    /// </summary>
    public class TrailBehavior : MonoBehaviour
    {
        [SerializeField] private TrailUpdateMode updateMode;
        [SerializeField] private TrailPattern trailPattern;
        [SerializeField] private Transform trailTransform;

        private IWeaponTrailInfoProvider _provider;
        private bool _active;

        public TrailUpdateMode UpdateMode => updateMode;
        public TrailPattern TrailPattern => trailPattern;

        public void OnTrailConfigure(IWeaponTrailInfoProvider provider)
        {
            _provider = provider;
        }

        public void OnTrailActivate()
        {
            if (_active)
            {
                return;
            }
            _active = true;
            // Snaps the trail to the current pose at once rather than waiting for the next update.
            FollowTrail();
            Debug.Log("trail " + name + " on");
        }

        public void OnTrailStop()
        {
            if (!_active)
            {
                return;
            }
            _active = false;
            Debug.Log("trail " + name + " off");
        }

        public void OnTrailUpdate(AttackState state, float progress)
        {
            if (_active)
            {
                FollowTrail();
            }
        }

        private void FollowTrail()
        {
            // Without a transform or a configured provider, following silently does nothing.
            if (!trailTransform || _provider == null)
            {
                return;
            }
            var info = _provider.GetTrailInfo();
            trailTransform.position = info.position;
            trailTransform.rotation = info.rotation;
            // A scale of zero or less keeps the previous localScale; a scale of 1.5 gives a
            // uniform (1.5, 1.5, 1.5).
            if (info.scale > 0f)
            {
                trailTransform.localScale = Vector3.one * info.scale;
            }
        }
    }
}
