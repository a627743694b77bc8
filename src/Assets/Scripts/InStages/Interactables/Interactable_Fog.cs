/*
 * Stops every child particle system when the player begins interacting with the object, clearing
 * the fog. References are collected on each enable before subscribing to Interactable_Master.
 */
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    public class Interactable_Fog : MonoBehaviour
    {
        public float fadeDuration;

        Interactable_Master interactableMaster;
        ParticleSystem[] fogParticles;

        void OnEnable()
        {
            SetInitialReferences();
            interactableMaster.EventBeginInteract += ClearFog;
        }

        void OnDisable()
        {
            interactableMaster.EventBeginInteract -= ClearFog;
        }

        void SetInitialReferences()
        {
            interactableMaster = GetComponent<Interactable_Master>();
            fogParticles = GetComponentsInChildren<ParticleSystem>();
        }

        void ClearFog()
        {
            foreach (var ps in fogParticles)
            {
                // Stop lets live particles finish, so the fog fades out rather than vanishing at
                // once.
                ps.Stop();
            }
        }
    }
}
