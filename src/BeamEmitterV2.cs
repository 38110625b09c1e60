/*
 * Draws a beam every frame: each child line renderer gets exactly two points, from this object to
 * the beam target. EnableParticleEmission turns emission on or off for all child particle systems,
 * but only when the value actually changes, and logs each change.
 */
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>A beam drawn by its line renderers from itself to BeamTarget, with particles that can stop emitting.</summary>
    public class BeamEmitterV2 : MonoBehaviour
    {
        [SerializeField] private Transform beamTarget;

        /// <summary>
        /// Starts true, so setting true first does nothing, even if the child particle systems
        /// begin disabled.
        /// </summary>
        private bool _particleEmission = true;

        public float BeamDuration { get; set; }
        public Transform BeamTarget => beamTarget;

        public bool EnableParticleEmission
        {
            get => _particleEmission;
            set
            {
                // Returning early on an unchanged value skips the child search and the log.
                if (_particleEmission == value)
                {
                    return;
                }
                _particleEmission = value;
                foreach (var particles in GetComponentsInChildren<ParticleSystem>())
                {
                    var emission = particles.emission;
                    emission.enabled = value;
                }
                Debug.Log("beam " + name + " particles " + (value ? "on" : "off"));
            }
        }

        private void Update()
        {
            UpdateBeam();
        }

        private void OnDestroy()
        {
            Debug.Log("beam " + name + " gone");
        }

        public void UpdateBeam()
        {
            foreach (var line in GetComponentsInChildren<LineRenderer>())
            {
                // The count is reset every frame, so a renderer with a different point count ends
                // up with exactly two.
                line.positionCount = 2;
                line.SetPosition(0, transform.position);
                line.SetPosition(1, beamTarget.position);
            }
        }
    }
}
