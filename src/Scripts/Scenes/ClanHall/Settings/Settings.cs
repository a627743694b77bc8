using UnityEngine;

namespace MelteVan
{
    public class Settings : MonoBehaviour
    {
        [Tooltip("Choose which GameSettings asset to use")]
        public GameSettings _gameSettings;
        public static GameSettings gameSettings;
        [Tooltip("Choose SpriteLibrary scriptable object")]
        public SpriteLibrary _spriteLibrary;
        public static SpriteLibrary spriteLibrary;
        [Tooltip("Choose AlchemyRecipes scriptable object")]
        public AlchemyRecipes _alchemyRecipes;
        public static AlchemyRecipes alchemyRecipes;
        [Tooltip("Choose SoundLibrary scriptable object")]
        public SoundLibrary _soundLibrary;
        public static SoundLibrary soundLibrary;
        [Tooltip("Choose StoreProducts scriptable object")]
        public StoreProducts _storeProducts;
        public static StoreProducts storeProducts;
        [Tooltip("Choose SpawnSettings scriptable object")]
        public SpawnSettings _spawnSettings;
        public static SpawnSettings spawnSettings;
        [Tooltip("Choose SpawnSettings scriptable object")]
        public DifficultySettings _difficultySettings;
        public static DifficultySettings difficultySettings;
        [Tooltip("Choose DailyQuests scriptable object")]
        public DailyQuests _dailyQuests;
        public static DailyQuests dailyQuests;

        /// <summary>
        /// Each static is filled only while still null, so the first Settings instance to wake
        /// supplies the assets for the whole game and later instances never overwrite them. Statics
        /// outlive scene loads, so a Settings object in a later scene keeps the earlier assets. A
        /// null serialized field leaves its static null for a later instance to fill.
        /// </summary>
        private void Awake()
        {
            if (gameSettings == null)
            {
                gameSettings = _gameSettings;
            }

            if (spriteLibrary == null)
            {
                spriteLibrary = _spriteLibrary;
            }

            if (alchemyRecipes == null)
            {
                alchemyRecipes = _alchemyRecipes;
            }

            if (soundLibrary == null)
            {
                soundLibrary = _soundLibrary;
            }

            if (storeProducts == null)
            {
                storeProducts = _storeProducts;
            }

            if (spawnSettings == null)
            {
                spawnSettings = _spawnSettings;
            }

            if (difficultySettings == null)
            {
                difficultySettings = _difficultySettings;
            }

            if (dailyQuests == null)
            {
                dailyQuests = _dailyQuests;
            }
        }
    }
}
