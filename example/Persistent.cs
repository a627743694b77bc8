// The host's part: the managers that the Logo scene holds and the game keeps across scenes (Singleton<T>.Instance
// moves each one's object to DontDestroyOnLoad when it is first used).
using MelteVan;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builder;

namespace Example
{
    public static class Persistent
    {
        /// <summary>The Logo scene's managers, in the order their Awake must run: Settings first (the others read it).</summary>
        public static void Create()
        {
            var settings = Add<Settings>("Settings");
            settings._gameSettings = Asset<GameSettings>();
            settings._spriteLibrary = Asset<SpriteLibrary>();
            settings._alchemyRecipes = Asset<AlchemyRecipes>();
            settings._soundLibrary = Asset<SoundLibrary>();
            settings._storeProducts = Asset<StoreProducts>();
            settings._spawnSettings = Asset<SpawnSettings>();
            settings._difficultySettings = Asset<DifficultySettings>();
            settings._dailyQuests = Asset<DailyQuests>();

            Add<TimerManager>("TimerManager");
            Add<SoundManager>("SoundManager");
            Add<ItemsDatabase>("ItemsDatabase");

            // Ads and attribution: the parts sit beside their master (it finds _TapDaq with GetComponent).
            Obj("IntegrationManager", null, typeof(IntegrationManager_Master), typeof(IntegrationManager_TapDaq),
                typeof(IntegrationManager_Adjust), typeof(IntegrationManager_Facebook), typeof(IntegrationManager_FireBase));
            // the scene's analytics manager (a MasterSingleton: each scene that sends events holds one)
            Obj("Analytics", null, typeof(Analytics_Master));

            var social = Obj("SocialManager", null, typeof(SocialManager_Master), typeof(SocialManager_Storage),
                typeof(SocialManager_StorageUI), typeof(SocialManager_Authenticate), typeof(SocialManager_Achievements),
                typeof(SocialManager_Leaderboard));
            var cloud = Obj("CloudImage", null, typeof(RectTransform));
            Obj("Image", cloud.transform, typeof(RectTransform), typeof(Image));
            EngineHost.MakePrefab(cloud);
            Inspector.Set(social.GetComponent<SocialManager_StorageUI>(), "cloudImagePrefab", cloud);

            // the cross-promo plugin's prefab (it keeps itself across scenes)
            CrossPromo.Create();
        }
    }
}
