// Stand-in for Feel (MoreMountains.Feedbacks): only what this project calls.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    /// <summary>A set of feedbacks; playing them only says so in the log.</summary>
    public class MMFeedbacks : MonoBehaviour
    {
        public virtual void PlayFeedbacks()
        {
            Debug.Log("feedback " + gameObject.name);
        }
    }
}
