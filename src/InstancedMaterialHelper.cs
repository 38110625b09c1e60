/*
 * Keeps the per-renderer material copy so that its owner can destroy it explicitly.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace NORDEVEX
{
    /// <summary>Holds a renderer's own material instance and destroys it on Dispose.</summary>
    public class InstancedMaterialHelper : IDisposable
    {
        public Material InstancedMaterial { get; private set; }

        public InstancedMaterialHelper(Renderer renderer)
        {
            // Reading Renderer.material makes Unity create a copy for this renderer, which is why
            // Dispose destroys it.
            InstancedMaterial = renderer.material;
        }

        public void Dispose()
        {
            if (InstancedMaterial)
            {
                Object.Destroy(InstancedMaterial);
            }
            InstancedMaterial = null;
        }
    }
}
