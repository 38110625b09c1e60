/*
 * Animates a set of line renderers as one beam from this object's position to BeamTarget.
 * StartBeam fixes the endpoints in world space, resets elapsed time and applies starting widths.
 * The caller then sets ElapsedTime and calls UpdateBeam each step, which maps elapsed over
 * duration, clamped to 0..1, through per-renderer width and fade curves. The lists are matched by
 * index, so desiredWidth, widthCurve, fadeCurve and fadeKeys need an entry for each renderer where
 * they are used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NORDEVEX
{
    public class BeamController : MonoBehaviour
    {
        [SerializeField] private List<LineRenderer> beams = new List<LineRenderer>();
        [SerializeField] private List<float> desiredWidth = new List<float>();
        [SerializeField] private float beamDuration = 0.25f;

        [SerializeField] private bool useWidthCurve;
        [SerializeField] private List<AnimationCurve> widthCurve;
        [SerializeField] private bool useFadeCurve;
        [SerializeField] private List<AnimationCurve> fadeCurve;
        [SerializeField] private List<string> fadeKeys;

        /// <summary>
        /// One helper per renderer, created on the first StartBeam with fading on and reused on
        /// later starts; disposed in OnDestroy.
        /// </summary>
        private List<InstancedMaterialHelper> _materialHelpers = new List<InstancedMaterialHelper>();

        private Vector3 _beamTarget;

        private float elapsedTime;

        public float BeamDuration
        {
            get => beamDuration;
            set { beamDuration = value;
            }
        }

        public float ElapsedTime
        {
            get
            {
                return elapsedTime;
            }
            set
            {
                elapsedTime = value;
            }
        }

        public Vector3 BeamTarget
        {
            get
            {
                return _beamTarget;
            }
            set
            {
                _beamTarget = value;
            }
        }


        private void OnDestroy()
        {
             _materialHelpers.ForEach(x=>x.Dispose());
        }

        private void PlayLineRenderers()
        {
            foreach (var beam in beams)
            {
                beam.useWorldSpace = true;
                // Point 1 sits at the renderer's own position and point 0 at the target.
                beam.SetPosition(1, beam.transform.position);
                beam.SetPosition(0, BeamTarget);
            }
        }

        public void StartBeam()
        {
            // The Count check keeps a reused beam from creating its helpers a second time.
            if (useFadeCurve && _materialHelpers.Count == 0)
            {
                for (int i = 0; i < beams.Count; i++)
                {
                    _materialHelpers.Add(new InstancedMaterialHelper(beams[i]));
                }
            }
            
            elapsedTime = 0;
            PlayLineRenderers();
            UpdateBeam();
        }

        public void UpdateBeam()
        {
            for (int i = 0; i < beams.Count; i++)
            {
                if (useWidthCurve)
                {
                
                    // With 0.1 s elapsed of 0.25, the curve is read at 0.4; any time past the
                    // duration is clamped to 1.
                    var widthMul = widthCurve[i].Evaluate(Mathf.Clamp01(elapsedTime / beamDuration));
                    beams[i].widthMultiplier = widthMul * desiredWidth[i];
                }
                else
                {
                    beams[i].widthMultiplier = desiredWidth[i];
                }

                // The Count check skips renderers that have no material helper.
                if (useFadeCurve && _materialHelpers.Count>i)
                {
                    var fadeMul = fadeCurve[i].Evaluate(Mathf.Clamp01(elapsedTime / beamDuration));
                    _materialHelpers[i].InstancedMaterial.SetFloat(fadeKeys[i],fadeMul);
                }
            }
        }
    }
}
