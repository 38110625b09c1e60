// Stand-in for the Unity engine (UnityEngine): only what this project calls.
using System;

namespace UnityEngine
{
    // Keeps its settings; Play logs one line. Nothing is simulated.
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_duration = 5f;
        [SerializeField] private bool m_playOnAwake = true;
        [SerializeField] private MinMaxCurve m_startLifetime;
        [SerializeField] private MinMaxCurve m_startSize;
        [SerializeField] private bool m_emissionEnabled = true;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public void Play(bool withChildren)
        {
            Debug.Log("particles " + name + ": play");
            if (withChildren) ForChildren(p => p.Play(false));
        }

        private void ForChildren(Action<ParticleSystem> action)
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>())
                if (p != this) action(p);
        }

        internal override void OnEngineAwake()
        {
            if (m_playOnAwake) Play(false);
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get => m_System.m_duration; set => m_System.m_duration = value; }
            public MinMaxCurve startLifetime { get => m_System.m_startLifetime; set => m_System.m_startLifetime = value; }
            public MinMaxCurve startSize { get => m_System.m_startSize; set => m_System.m_startSize = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get => m_System.m_emissionEnabled; set => m_System.m_emissionEnabled = value; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// The constant is ignored and an empty curve comes back, unlike Unity, where this
            /// conversion gives a curve that holds that constant value.
            /// </summary>
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve();
        }
    }
}
