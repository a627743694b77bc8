/*
 * Shows a pulsing cloud icon in the bottom-right corner of the master UI canvas while a load or
 * save sent through SocialManager_Master is under way, but only for an authenticated social user.
 * A new icon is created after every scene load. The load and save request events start an endless
 * fade loop, and the loaded and saved events stop it and hide the icon.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace MelteVan
{
    public class SocialManager_StorageUI : MonoBehaviour
    {
        #region Fields

        [SerializeField] protected GameObject cloudImagePrefab;
        /// <summary>
        /// Target alpha of the current fade; FlashCloud switches it between 0.1 and 0.8.
        /// </summary>
        private float cloudImageAlpha = 1f;
        private bool dataChanged;
        /// <summary>
        /// Non-null while the icon is flashing; HideCloudImage uses it to tell whether there is
        /// anything to stop.
        /// </summary>
        private Tweener cloudTweener;
        private GameObject cloudGameObject;
        private Image cloudImage;

        #endregion

        #region Methods

        private void OnEnable()
        {
            Singleton<SocialManager_Master>.Instance.EventLoadData += ShowCloudImage;
            Singleton<SocialManager_Master>.Instance.EventSaveData += ShowCloudImage;
            Singleton<SocialManager_Master>.Instance.EventDataLoaded += HideCloudImage;
            Singleton<SocialManager_Master>.Instance.EventDataSaved += HideCloudImage;
            SceneManager.sceneLoaded += HandleSceneLoaded;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= HandleSceneLoaded;
            if (Singleton<SocialManager_Master>.Instance == null)
                return;

            Singleton<SocialManager_Master>.Instance.EventLoadData -= ShowCloudImage;
            Singleton<SocialManager_Master>.Instance.EventSaveData -= ShowCloudImage;
            Singleton<SocialManager_Master>.Instance.EventDataLoaded -= HideCloudImage;
            Singleton<SocialManager_Master>.Instance.EventDataSaved -= HideCloudImage;
        }

        private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            SpawnCloudImage();
        }

        private void SpawnCloudImage()
        {
            // Without a master canvas, nothing is spawned and the previous reference is kept.
            if (DoozyUI.UIManager.GetMasterCanvas(true) == null) return;
            cloudGameObject = Instantiate(cloudImagePrefab, DoozyUI.UIManager.GetMasterCanvas(true).transform);
            cloudGameObject.SetActive(false);
            cloudGameObject.transform.localScale = cloudImagePrefab.transform.localScale;
            var rectTransform = cloudGameObject.GetComponent<RectTransform>();
            // Anchor and pivot at the bottom-right corner, inset 5 units from the right and bottom
            // edges.
            rectTransform.anchorMax = new Vector2(1f, 0f);
            rectTransform.anchorMin = new Vector2(1f, 0f);
            rectTransform.pivot = new Vector2(1f, 0f);
            rectTransform.anchoredPosition = new Vector2(-5f, 5f);
            // Inactive children must be included because the icon was just deactivated.
            cloudImage = cloudGameObject.GetComponentInChildren<Image>(true);
        }

        private void ShowCloudImage()
        {
            if (!UnityEngine.Social.localUser.authenticated) return;
            // A visible icon means a flash is already running, so a second tween chain is not
            // started.
            if (cloudGameObject == null || cloudGameObject.activeInHierarchy) return;

            cloudGameObject.SetActive(true);
            FlashCloud();
        }

        private void FlashCloud()
        {
            // Starting from 1, the targets go 0.1, 0.8, 0.1 and so on, each over 0.5 s.
            // SetUpdate(true) keeps the fade running when timeScale is 0, and OnComplete chains
            // the next fade until the tween is killed.
            cloudImageAlpha = cloudImageAlpha > 0.1f ? 0.1f : 0.8f;

            cloudTweener = cloudImage.DOFade(cloudImageAlpha, 0.5f).SetUpdate(true).SetEase(Ease.InOutSine)
                .OnComplete(FlashCloud);
        }

        private void HideCloudImage()
        {
            if (!UnityEngine.Social.localUser.authenticated) return;
            // Without a running tween there is nothing to hide.
            if (cloudTweener == null) return;

            cloudTweener.Kill();
            cloudTweener = null;
            cloudGameObject.SetActive(false);
        }

        #endregion
    }
}
