/*
 * Checks and repairs Firebase's native dependencies when the component starts, skipping this in
 * the editor. On success it publishes a ready flag and the default FirebaseApp as static fields on
 * the master integration manager, for other code to read. On failure it only logs the dependency
 * status.
 */
using Firebase;
using UnityEngine;

namespace MelteVan
{
    public class IntegrationManager_FireBase : MonoBehaviour
    {
        private void Start()
        {
            InitFireBase();
        }

        private void InitFireBase()
        {
            if (Application.isEditor)
                return;

            // The result arrives asynchronously, so the static fields stay unset until this
            // continuation runs.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                var dependencyStatus = task.Result;
                if (dependencyStatus == DependencyStatus.Available)
                {
                    IntegrationManager_Master.FirebaseInitialized = true;
                    IntegrationManager_Master.FirebaseApp = FirebaseApp.DefaultInstance;
                }
                else
                {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
    }
}
