/*
 * Loads a JSON array of items from the streaming assets folder into a static list and answers
 * lookups by id, type, rarity and level. The list is shared by every instance and by all the
 * static fetch methods. Awake starts a coroutine that reads the file with a web request when the
 * path is a URL, or from disk otherwise. Each fetch method first loads synchronously if nothing is
 * loaded and no coroutine is running. If a load is already in progress, it waits for it through
 * CheckDataBaseInitialization before querying the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace MelteVan
{
    public class ItemsDatabase : Singleton<ItemsDatabase>
    {
        const string dataBaseFileName = "items.json";
		
        static string path;
        static string jsonString;
        static List<Item> database;
        /// <summary>
        /// True only while the coroutine load runs. Fetch methods wait while it is set instead of
        /// starting a second load.
        /// </summary>
        static bool isInitializing;
        /// <summary>
        /// Holds the running load coroutine so that CheckDataBaseInitialization can step it by hand
        /// while it blocks.
        /// </summary>
        static IEnumerator initialization;

        protected void Awake()
        {
            StartCoroutine(initialization = InitializeDataBase());
        }

        IEnumerator InitializeDataBase()
        {
            // The list is static, so a second instance, or a load already done by a fetch method,
            // skips reloading.
            if (database != null)
                yield break;
            
            // The placeholder empty list plus the isInitializing flag make fetches wait on this
            // load rather than call InitializeDataBaseDebug.
            database = new List<Item>();
            isInitializing = true;
            
            path = Path.Combine(Application.streamingAssetsPath, dataBaseFileName);

            // A scheme separator means the path is a URL that File can't read, so UnityWebRequest
            // fetches it; otherwise the path is a plain file path.
            if (path.Contains("://") || path.Contains(":///"))
            {
                using UnityWebRequest www = UnityWebRequest.Get(path);
                yield return www.SendWebRequest();
                // On failure the list stays the empty placeholder and the flag is cleared, so
                // later fetches find an empty list and return not-found results without retrying.
                if (www.isNetworkError || www.isHttpError)
                {
                    Log.Error($"Items database can't be loaded: {www.error}");
                    isInitializing = false;
                    yield break;
                }
                jsonString = www.downloadHandler.text;
            }
            else
            {
                jsonString = File.ReadAllText(path);
            }

            database = JsonHelper.FromJson<Item>(jsonString).ToList();
            isInitializing = false;
        }

        /// <summary>
        /// Blocking load used by the fetch methods when no load has happened yet. It always uses
        /// File.ReadAllText, so the streaming assets path must be a plain file path.
        /// </summary>
        public static void InitializeDataBaseDebug()
        {
            database = new List<Item>();
            
            path = Path.Combine(Application.streamingAssetsPath, dataBaseFileName);
            
            jsonString = File.ReadAllText(path);

            database = JsonHelper.FromJson<Item>(jsonString).ToList();
            isInitializing = false;
        }

        /// <summary>
        /// Fetch item by id on database.
        /// </summary>
        public static Item FetchItemByID(int id)
        {
            if (database == null && !isInitializing)
            {
                InitializeDataBaseDebug();
            }
            
            // Returns null when the wait fails; returns a new default Item with a warning when the
            // id is missing. Ids must be unique, because Single throws when two items match.
            if (!CheckDataBaseInitialization())
                return null;
            
            if (database != null && database.Any(i => i.id == id))
                return database.Single(i => i.id == id);
            
            Log.Warning($"Item with id {id} not found in items database.");
            return new Item();
        }

        /// <summary>
        /// Fetch all items by itemType and/or maxRarity
        /// </summary>
        public static Item[] FetchItems(ItemTypes[] itemTypes, int maxRarity)
        {
            if (database == null && !isInitializing)
            {
                InitializeDataBaseDebug();
            }
            
            // Keeps items with rarity at or below maxRarity whose type is in itemTypes, sorted by
            // level and then slug. For example, maxRarity 2 keeps rarities 0, 1 and 2.
            if (!CheckDataBaseInitialization())
                return null;
            
            if (database != null)
                return database.Where(item => item.rarity <= maxRarity && itemTypes.Contains(item.itemType)).OrderBy(item => item.level)
                               .ThenBy(item => item.slug).Select(item => item).ToArray();
            return new Item[] { };
        }

        public static Item[] FetchItems(ItemTypes itemType)
        {
            // Routes to the type-only overload, which applies no rarity filter or ordering.
            return FetchItems(new[] { itemType });
        }

        /// <summary>
        /// Fetch all items from database by types
        /// </summary>
        public static Item[] FetchItems(ItemTypes[] itemTypes)
        {
            if (database == null && !isInitializing)
            {
                InitializeDataBaseDebug();
            }
            
            if (!CheckDataBaseInitialization())
                return null;
            
            if (database != null)
                return database.Where(item => itemTypes.Contains(item.itemType)).Select(item => item).ToArray();
            return new Item[] { };
        }

        /// <summary>
        /// Get one random by level item from database
        /// </summary>
        public static Item FetchRandomItemByLevel(ItemTypes itemType, int level)
        {
            
            if (database == null && !isInitializing)
            {
                InitializeDataBaseDebug();
            }
            
            if (!CheckDataBaseInitialization())
                return null;

            if (database == null) 
                return null;
            
            // Items flagged useOnPickup are never chosen.
            var items = database.Where(item => item.level == level && item.itemType == itemType && !item.useOnPickup)
                                .Select(item => item)
                                .ToArray();

            if (items.Length == 0)
                return null;

            // The int overload of Random.Range excludes its maximum, so with 3 matches the index
            // is 0, 1 or 2.
            return items[UnityEngine.Random.Range(0, items.Length)];
        }

        /// <summary>
        /// Same filter as FetchRandomItemByLevel, but deterministic: it takes the first match in
        /// file order.
        /// </summary>
        static Item FetchFirstItemByLevel(ItemTypes itemType, int level)
        {
            if (database == null && !isInitializing)
            {
                InitializeDataBaseDebug();
            }
            
            if (!CheckDataBaseInitialization())
                return null;
            
            var items = database?.Where(item => item.level == level && item.itemType == itemType && !item.useOnPickup)
                                .Select(item => item)
                                .ToArray();

            if (items == null || items.Length == 0)
                return null;

            return items[0];
        }

        public static int GetKeyItemID(int level)
        {
            var keyItem = FetchFirstItemByLevel(ItemTypes.Key, level);

            if (keyItem != null)
                return keyItem.id;

            Debug.LogError($"Can't find Key item in database for level {level}");
            // 0 is the value returned when the level has no key item.
            return 0;
        }
        
        /// <summary>
        /// Returns true at once when no coroutine load is running. Otherwise it blocks the calling
        /// thread for up to 180 seconds of real time until the load ends, and returns false on
        /// timeout or when the load can't progress.
        /// </summary>
        static bool CheckDataBaseInitialization()
        {
            float endTime = Time.realtimeSinceStartup + 180f;
            var status = true;
            if (!isInitializing) 
                return true;
            
            Log.Warning($"Wait for database initialization finished.");
            while (isInitializing)
            {
                // the loading coroutine cannot go on while this thread waits: its rest runs here once its request is done
                var operation = initialization.Current as UnityWebRequestAsyncOperation;
                // Loading continues while the yielded request is still in flight. Once the request
                // is done, MoveNext runs the coroutine's remaining code: parsing, or the error
                // branch. Both of those clear isInitializing and end the loop.
                var loading = operation != null && (!operation.webRequest.isDone || initialization.MoveNext());
                
                // Reached with the flag still set when the coroutine is not waiting on a web
                // request, or when the 180 seconds have passed.
                if (isInitializing && (!loading || Time.realtimeSinceStartup > endTime))
                {
                    Log.Error($"database initialization failed.");
                    status = false;
                    break;
                }
            }

            return status;
        }
    }
}
