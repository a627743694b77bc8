/*
 * Hooks Firebase Cloud Messaging into the object's lifecycle. On enable it adds handlers for
 * message and token events and subscribes to two topics. On disable it removes both and
 * unsubscribes. Both steps happen only if Firebase was already initialized at that moment.
 * Incoming messages and tokens are only written to the log.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Messaging;

namespace MelteVan
{
    public class GameManager_CloudMessaging:MonoBehaviour
    {
        /// <summary>
        /// Topic names passed to the subscribe and unsubscribe calls.
        /// </summary>
        const string topic = "/topics/example";
        const string allTopics = "topics/all";

        void OnEnable()
        {
            // The check runs only when the object is enabled. If Firebase initializes later,
            // nothing subscribes until the object is enabled again.
            if(IntegrationManager_Master.FirebaseInitialized)
                SubscribeToCloudMessaging();
        }

        void OnDisable()
        {
            if(IntegrationManager_Master.FirebaseInitialized)
                UnsubscribeToCloudMessaging();
        }

        void UnsubscribeToCloudMessaging()
        {
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
            // The returned tasks are not awaited, so a failed unsubscribe goes unnoticed.
            FirebaseMessaging.UnsubscribeAsync(topic);
            FirebaseMessaging.UnsubscribeAsync(allTopics);
        }

        void SubscribeToCloudMessaging()
        {
            FirebaseMessaging.MessageReceived += OnMessageReceived;
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.SubscribeAsync(topic);
            FirebaseMessaging.SubscribeAsync(allTopics);
        }

        public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            Debug.Log("Received Registration Token: " + token.Token);
        }

        public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Debug.Log("Received a new message");
            // The sender and the data pairs are logged only when present.
            if (e.Message.From.Length > 0)
                Debug.Log("from: " + e.Message.From);
            if (e.Message.Data.Count > 0)
            {
                Debug.Log("data:");
                foreach (KeyValuePair<string, string> iter in
                         e.Message.Data)
                {
                    Debug.Log("  " + iter.Key + ": " + iter.Value);
                }
            }
        }

        /// <summary>
        /// Removes the handlers even if Firebase was never initialized. Removing a delegate that
        /// was never added does nothing.
        /// </summary>
        public void OnDestroy()
        {
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
        }
    }
}
