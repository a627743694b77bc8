using TMPro;
using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Holds six on-screen debug labels describing terrain, trap and interaction weights, spawned
    /// blocks, character speed and stalactites.
    /// </summary>
    public class DebugTerrainInfoRefs : AutoReferencer<DebugTerrainInfoRefs>
    {
        public TextMeshProUGUI terrainNameText;
        public TextMeshProUGUI trapWeightInfoText;
        public TextMeshProUGUI interWeightInfoText;
        public TextMeshProUGUI topSpawnedBlocksText;
        public TextMeshProUGUI characterSpeedInfoText;
        public TextMeshProUGUI stalactitesInfoText;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

        /// <summary>
        /// Sets each of the six labels to an empty string; every label must be assigned for this to
        /// run.
        /// </summary>
        void ClearTexts()
        {
            terrainNameText.text = "";
            trapWeightInfoText.text = "";
            interWeightInfoText.text = "";
            topSpawnedBlocksText.text = "";
            characterSpeedInfoText.text = "";
            stalactitesInfoText.text = "";
        }

    }
}
