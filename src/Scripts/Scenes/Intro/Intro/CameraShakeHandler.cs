using EZCameraShake;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Shakes the main camera (its CameraShaker) from the moment it is enabled for `duration` seconds,
    /// in short pulses; setting duration to 0 (skipping the intro) stops it.
    /// </summary>
    public class CameraShakeHandler : MonoBehaviour
    {
        public float duration = 3f;
        public float magnitude = 1f;
        public float roughness = 10f;

        private const float pulseTime = 0.5f;

        private CameraShaker cameraShaker;
        private float elapsed;
        private float nextPulse;

        private void OnEnable()
        {
            // With no main camera or no CameraShaker on it, Update does nothing.
            cameraShaker = Camera.main != null ? Camera.main.GetComponent<CameraShaker>() : null;
            elapsed = 0f;
            nextPulse = 0f;
        }

        private void Update()
        {
            if (cameraShaker == null || elapsed >= duration)
            {
                return;
            }

            // The first pulse fires on the first frame. With duration 3, pulses start at 0, 0.5 …
            // 2.5, six in all, each fading in over 0.1 s and out over 0.5 s.
            if (elapsed >= nextPulse)
            {
                cameraShaker.Shake(new CameraShakeInstance(magnitude, roughness, 0.1f, pulseTime));
                // Advanced by a fixed step, not from elapsed, so a long frame is followed by one
                // pulse per frame until the schedule catches up.
                nextPulse += pulseTime;
            }

            // Scaled time, so a time scale of 0 pauses the shake.
            elapsed += Time.deltaTime;
        }
    }
}
