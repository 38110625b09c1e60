using System;
using System.Collections.Generic;
using Unity.Entities;

namespace NORDEVEX
{
    /// <summary>Runs the callbacks queued with AddUpdateCallback on its next update, in order.</summary>
    public partial class TaskMasterSystem : SystemBase
    {
        private readonly List<Action> _callbacks = new List<Action>();

        public void AddUpdateCallback(Action callback)
        {
            _callbacks.Add(callback);
        }

        protected override void OnUpdate()
        {
            // Callbacks added while these run wait for the next update.
            var queued = _callbacks.ToArray();
            _callbacks.Clear();
            foreach (var callback in queued)
            {
                callback();
            }
        }
    }
}
