using System.Collections;
using UnityEngine;

namespace MelteVan
{
    public class UnscaledTimeParticle : MonoBehaviour
    {
        private const float additionalStopDelay = 0.5f;
        
        private ParticleSystem particle;
        private bool needSimulate;

        private void Awake()
        {
            particle = GetComponent<ParticleSystem>();
            CheckAsserts();
        }

        private void CheckAsserts()
        {
            
        }
        
        /// <summary>
        /// While time is paused (timeScale below 0.01), a playing system is advanced by hand with
        /// unscaled time, then stopped and cleared 0.5 s after its main duration.
        /// </summary>
        private void Update()
        {
            if (Time.timeScale < 0.01f && particle.isPlaying)
            {
                needSimulate = true;
                StartCoroutine(StopSimulate(particle.main.duration));
            }
            
            if (!needSimulate)
            {
                return;
            }
            
            // restart false keeps the current state, so each call adds one real frame of
            // simulation.
            particle.Simulate(Time.unscaledDeltaTime, true, false);
        }

        private IEnumerator StopSimulate(float delay)
        {
            yield return new WaitForSecondsRealtime(delay + additionalStopDelay);
            needSimulate = false;
            particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }
}
