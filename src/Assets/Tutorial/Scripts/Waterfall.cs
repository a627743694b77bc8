using UnityEngine;

namespace MelteVan
{
    public class Waterfall : MonoBehaviour
    {
        public float speed;

        private Material waterfallMaterial;

        private void Start()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            waterfallMaterial = GetComponent<Renderer>().material;
        }
        
        /// <summary>
        /// Only the vertical texture offset scrolls, at speed UV units per second; x is always
        /// forced back to zero.
        /// </summary>
        private void Update()
        {
            var y = waterfallMaterial.mainTextureOffset.y;
            waterfallMaterial.mainTextureOffset = new Vector2(0f, y + Time.deltaTime * speed);
        }
    }
}
