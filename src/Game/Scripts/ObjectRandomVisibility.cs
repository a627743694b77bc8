/*
 * On every enable, rolls once and shows or hides the whole object in one step: renderers, audio
 * sources, colliders, child objects and linked objects all share the result.
 */
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    public class ObjectRandomVisibility : MonoBehaviour
    {
        [SerializeField] protected int chance;
        [SerializeField] protected GameObject[] linkedObjects;
        
        private SpriteRenderer[] spriteRenderers;
        private GameObject[] childObjects;
        private AudioSource[] audioSources;
        private Collider2D[] colliders;

        /// <summary>
        /// GetComponentsInChildren includes this object and skips inactive children, so only
        /// components active at Awake are toggled later.
        /// </summary>
        void Awake()
        {
            // Renderers already disabled at Awake are dropped from the list, so they stay hidden
            // whatever the roll.
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            audioSources = GetComponentsInChildren<AudioSource>();
            colliders = GetComponentsInChildren<Collider2D>();
            childObjects = transform.GetAllChildren();

            // ignore debug sprite
            spriteRenderers = spriteRenderers.Where(s => s.enabled).ToArray();
        }

        void OnEnable()
        {
            UpdateVisibility();
        }

        void UpdateVisibility()
        {
            // The roll is 0 to 100, so a chance of 0 always hides, 101 or more always shows, and
            // 50 shows on 50 of 101 rolls.
            var visibility = Random.Range(0, 101) < chance;
            
            foreach (var spriteRenderer in spriteRenderers)
            {
                spriteRenderer.enabled = visibility;
            }

            foreach (var audioSource in audioSources)
            {
                audioSource.enabled = visibility;
            }

            foreach (var collider in colliders)
            {
                collider.enabled = visibility;
            }
            
            foreach (var child in childObjects)
            {
                child.SetActive(visibility);
            }
            
            foreach (var linkedObject in linkedObjects)
            {
                linkedObject.SetActive(visibility);
            }
            
        }
    }
}
