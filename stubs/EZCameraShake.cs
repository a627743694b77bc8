// Stand-in for EZ Camera Shake (EZCameraShake): CameraShaker runs its shake instances each frame and offsets
// its transform by their sum (added to and taken back from the current local position/rotation, so code
// that moves the camera still works); a CameraShakeInstance fades in, then out, then becomes inactive.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public enum CameraShakeState { FadingIn, FadingOut, Sustained, Inactive }

    public class CameraShakeInstance
    {
        public float Magnitude, Roughness;
        public Vector3 PositionInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 RotationInfluence = Vector3.one;
        public bool DeleteOnInactive = true;

        float fadeInDuration, fadeOutDuration, fade, tick;
        bool sustain;
        readonly float seed = (float)new System.Random().NextDouble() * 100f;

        /// <summary>A one-shot shake: fades in over fadeInTime, then out over fadeOutTime.</summary>
        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude;
            Roughness = roughness;
            fadeInDuration = fadeInTime;
            fadeOutDuration = fadeOutTime;
            fade = fadeInTime > 0 ? 0f : 1f;
            sustain = fadeInTime > 0;
        }

        public CameraShakeState CurrentState =>
            fade <= 0f && !sustain ? CameraShakeState.Inactive
            : sustain && fade < 1f ? CameraShakeState.FadingIn
            : sustain ? CameraShakeState.Sustained
            : CameraShakeState.FadingOut;

        /// <summary>Advances the shake by dt; returns its displacement (before the influences).</summary>
        public Vector3 UpdateShake(float dt)
        {
            if (sustain)
            {
                fade = fadeInDuration > 0 ? Math.Min(1f, fade + dt / fadeInDuration) : 1f;
                if (fade >= 1f) sustain = false;
            }
            else if (fade > 0f)
            {
                fade = fadeOutDuration > 0 ? Math.Max(0f, fade - dt / fadeOutDuration) : 0f;
            }
            tick += dt * Roughness * fade;
            float s = tick + seed;
            // Displacement comes from sines of the tick plus a random seed, while EZ Camera Shake
            // samples Perlin noise, so the motion here repeats smoothly instead of wandering.
            var v = new Vector3((float)Math.Sin(s * 1.3f), (float)Math.Sin(s * 1.7f + 1f), (float)Math.Sin(s * 2.3f + 2f));
            return v * (Magnitude * fade);
        }
    }

    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance { get; private set; }

        readonly List<CameraShakeInstance> shakes = new List<CameraShakeInstance>();
        Vector3 appliedPos, appliedRot;

        public List<CameraShakeInstance> ShakeInstances => new List<CameraShakeInstance>(shakes);

        void Awake() => Instance = this;

        void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public CameraShakeInstance Shake(CameraShakeInstance shake)
        {
            shakes.Add(shake);
            return shake;
        }

        void Update()
        {
            Vector3 pos = Vector3.zero, rot = Vector3.zero;
            foreach (var shake in shakes.ToArray())
            {
                if (shake.CurrentState == CameraShakeState.Inactive && shake.DeleteOnInactive)
                {
                    shakes.Remove(shake);
                    continue;
                }
                var v = shake.UpdateShake(Time.deltaTime);
                pos += Vector3.Scale(v, shake.PositionInfluence);
                rot += Vector3.Scale(v, shake.RotationInfluence);
            }
            transform.localPosition += pos - appliedPos;
            transform.localRotation = transform.localRotation * Quaternion.Euler(rot - appliedRot);
            appliedPos = pos;
            appliedRot = rot;
        }
    }
}
