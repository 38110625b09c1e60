// Stand-in for the Unity engine (UnityEngine): only what this project calls.
using System;

namespace UnityEngine
{
    // Keeps its points and width; a point or width that changes logs one line.
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
        [SerializeField] private bool m_useWorldSpace = true;
        [SerializeField] private float m_widthMultiplier = 1f;

        public bool useWorldSpace { get => m_useWorldSpace; set => m_useWorldSpace = value; }
        public float widthMultiplier
        {
            get => m_widthMultiplier;
            set
            {
                if (m_widthMultiplier == value) return;
                m_widthMultiplier = value;
                Debug.Log("line " + name + ": width " + value.ToString("0.###"));
            }
        }

        public int positionCount
        {
            get => m_positions.Length;
            set => Array.Resize(ref m_positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            if (m_positions[index].Equals(position)) return;
            m_positions[index] = position;
            Debug.Log("line " + name + ": point " + index + " = " + position);
        }
    }
}
