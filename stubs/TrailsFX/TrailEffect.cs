// Stand-in for TrailsFX (TrailsFX): only what this project calls.
using UnityEngine;

namespace TrailsFX
{
    /// <summary>A trail on its object; switching it on or off says so in the log.</summary>
    public class TrailEffect : MonoBehaviour
    {
        [SerializeField] private bool _active = true;

        public bool active
        {
            get => _active;
            set
            {
                if (_active == value) return;
                _active = value;
                Debug.Log("trail " + gameObject.name + (value ? " on" : " off"));
            }
        }
    }
}
