using UnityEngine;

namespace NORDEVEX
{
    public interface IAnchoredItem
    {
        Vector3 AnchoredPosition { get; }
        Vector3 Origin { get; }
        float RotationModifier { get; }
        bool FreeUpdateAnchorOnAction { get; }
        bool IsInAction { get; }
        bool HasAimLiveTarget { get; }
        LiveAimTarget AimLiveTarget { get; }
        bool UpdateAimLiveTarget { get; }
        float? CustomSpeedSimulation(float magnitudeToAnchor);
        void AimAt(Vector3 position);
        void ClearAim();
    }
}
