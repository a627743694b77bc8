/*
 * Builds an endless forest backdrop from this object's child sprites. Each child is a tile that
 * gets a random sprite, scale, flip and visibility, with optional extra overlay sprites. Update
 * can shift the whole strip by a fraction of the camera's horizontal motion for parallax. When
 * scrolling is on, Update moves the tile at the far end to the side the camera approaches and
 * rerolls its look. leftIndex and rightIndex track which array slots sit at each edge.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    // Бэкграунд, лес
    public class ScrollingBackground : MonoBehaviour
    {
        /// <summary>
        /// This is the local-space X distance between neighbouring tiles. A recycled tile is placed
        /// exactly this far past the current edge tile.
        /// </summary>
        public float backgroundSize;
        public float paralaxSpeed;
        public bool scrolling, paralax;
        /// <summary>
        /// This is the upper bound of the extra scale added to 1. For example, 0.3 gives uniform
        /// scales between 1 and 1.3.
        /// </summary>
        public float randomScaleValue;
        public Sprite[] backgrounds;

        [Range(0f, 1f)]
        public float showFreq = 1f;
        public bool randomHorizontalFlip = true;

        [Range(0f, 1f)]
        public float additionalLayersFreq = 0.65f;
        public bool showAdditionalLayers;
        public bool parentColorForAdditionalLayers;
        public Sprite[] additionalLayers;

        private Transform cameraTransform;
        private SpriteRenderer[] layers;
        private int leftIndex;
        private int rightIndex;
        private float lastCameraX;
        /// <summary>
        /// This is the world-space distance from an edge tile's position at which that edge is
        /// refilled.
        /// </summary>
        private float viewZone = 10;

        /// <summary>
        /// The dictionary is keyed by layer index and is filled only when showAdditionalLayers is
        /// set. GenerateBackground relies on this through its Count check.
        /// </summary>
        private Dictionary<int, List<SpriteRenderer>> additionalSpriteRenderers;
        void Start()
        {
            InitVariables();
        }

        private void InitVariables()
        {
            cameraTransform = Camera.main.transform;
            lastCameraX = cameraTransform.position.x;

            additionalSpriteRenderers = new Dictionary<int, List<SpriteRenderer>>();

            // Every child is expected to carry a SpriteRenderer. Child 0 starts as the left edge
            // and the last child as the right edge.
            layers = new SpriteRenderer[transform.childCount];
            for (int x = 0; x < transform.childCount; x++)
            {
                layers[x] = transform.GetChild(x).GetComponent<SpriteRenderer>();

                UpdateLayerVisibility(x);

                // The list entry is added before GenerateBackground(x) runs, so its Count check
                // already sees x+1 entries.
                if (showAdditionalLayers)
                {
                    additionalSpriteRenderers.Add(x, new List<SpriteRenderer>());
                    AddAdditionalLayers(x);
                }

                GenerateBackground(x);
            }
            leftIndex = 0;
            rightIndex = layers.Length - 1;
        }
        private void AddAdditionalLayers(int layerIndex)
        {
            for (int x = 0; x < additionalLayers.Length; x++)
            {
                var child = new GameObject("AdditionalLayer" + x, typeof(SpriteRenderer))
                {
                    transform = { position = layers[layerIndex].transform.position }
                };
                child.transform.SetParent(layers[layerIndex].transform);
                child.transform.localScale = Vector3.one;
                child.layer = layers[layerIndex].gameObject.layer;

                var additonalSpriteRenderer = child.GetComponent<SpriteRenderer>();
                additonalSpriteRenderer.material = layers[layerIndex].material;
                additonalSpriteRenderer.sprite = additionalLayers[x];
                additonalSpriteRenderer.sortingLayerID = layers[layerIndex].sortingLayerID;
                additonalSpriteRenderer.sortingOrder = layers[layerIndex].sortingOrder + 1;

                if (parentColorForAdditionalLayers)
                {
                    additonalSpriteRenderer.color = layers[layerIndex].color;
                }
                // The initial odds come from additionalLayersFreq, while later rerolls in
                // GenerateBackground use even odds.
                additonalSpriteRenderer.enabled = Random.value < additionalLayersFreq;
                // An overlay under an inactive tile starts disabled whatever the roll gave.
                if (!layers[layerIndex].gameObject.activeInHierarchy)
                {
                    additonalSpriteRenderer.enabled = false;
                }
                additionalSpriteRenderers[layerIndex].Add(additonalSpriteRenderer);
            }

        }

        private void Update()
        {
            if (paralax)
            {
                float cameraPositionDelta = cameraTransform.position.x - lastCameraX;
                // The strip follows the camera by paralaxSpeed of its motion. For example, if the
                // camera moves 2 units with a speed of 0.5, the strip moves 1 unit.
                transform.position += Vector3.right * (cameraPositionDelta * paralaxSpeed);
            }

            // lastCameraX is stored every frame even without parallax, so switching parallax on
            // later does not apply a stale jump.
            lastCameraX = cameraTransform.position.x;
            if (scrolling)
            {
                if (cameraTransform.position.x < layers[leftIndex].transform.position.x + viewZone)
                {
                    ScrollLeft();
                }
                if (cameraTransform.position.x > layers[rightIndex].transform.position.x - viewZone)
                {
                    ScrollRight();
                }
            }
        }

        private void ScrollLeft()
        {
            // The target is one tile width left of the current left edge, computed before the
            // right tile is rerolled and moved there.
            Vector3 newPosition = Vector3.right * (layers[leftIndex].transform.localPosition.x - backgroundSize);
            GenerateBackground(rightIndex);
            layers[rightIndex].transform.localPosition = new Vector3(newPosition.x
                                               , layers[rightIndex].transform.localPosition.y
                                               , layers[rightIndex].transform.localPosition.z);

            // With 3 tiles, left 0 and right 2, tile 2 becomes the left edge and tile 1 the right
            // edge. rightIndex wraps from below zero to the last slot.
            leftIndex = rightIndex;
            rightIndex--;
            if (rightIndex < 0)
            {
                rightIndex = layers.Length - 1;
            }
        }

        private void ScrollRight()
        {
            Vector3 newPosition = Vector3.right * (layers[rightIndex].transform.localPosition.x + backgroundSize);
            GenerateBackground(leftIndex);
            layers[leftIndex].transform.localPosition = new Vector3(newPosition.x
                                              , layers[leftIndex].transform.localPosition.y
                                              , layers[leftIndex].transform.localPosition.z);

            // This mirrors ScrollLeft. With left 0 and right 2, tile 0 moves right and becomes the
            // right edge, and tile 1 becomes the left edge.
            rightIndex = leftIndex;
            leftIndex++;
            if (leftIndex == layers.Length)
            {
                leftIndex = 0;
            }
        }

        private void GenerateBackground(int layerIndex)
        {
            UpdateLayerVisibility(layerIndex);
            // An inactive tile keeps its previous sprite and scale until it is rolled visible
            // again.
            if (!layers[layerIndex].gameObject.activeInHierarchy)
            {
                return;
            }

            Sprite randomBackground = GetRandomBackground();
            if (randomBackground != null)
            {
                layers[layerIndex].sprite = randomBackground;
            }

            float randomScale = 1f + Random.Range(0f, randomScaleValue);
            if (randomHorizontalFlip)
            {
                var scale = new Vector3((Random.value > 0.5f ? -randomScale : randomScale), randomScale, 1);
                layers[layerIndex].transform.localScale = scale;
            }
            else
            {
                layers[layerIndex].transform.localScale = new Vector3(randomScale, randomScale, 1);
            }

            if (additionalSpriteRenderers.Count > layerIndex)
            {
                for (int x = 0; x < additionalSpriteRenderers[layerIndex].Count; x++)
                {
                    // Random.Range on ints excludes the upper bound, so this yields 0 or 1 and
                    // enables each overlay with even odds.
                    additionalSpriteRenderers[layerIndex][x].enabled = System.Convert.ToBoolean(Random.Range(0, 2));
                }
            }
        }

        private void UpdateLayerVisibility(int layerIndex)
        {
            // At a showFreq of 1, tiles are never toggled, so they keep whatever active state they
            // already have.
            if (showFreq >= 1)
            {
                return;
            }
            layers[layerIndex].gameObject.SetActive(Random.value < showFreq);
        }

        private Sprite GetRandomBackground()
        {
            if (backgrounds.Length == 0)
            {
                return null;
            }
            return backgrounds[Random.Range(0, backgrounds.Length)];
        }
    }
}
