// Stand-in for Firebase (Firebase, Firebase.Messaging, Firebase.Analytics), a plain stand-in: no
// Google service is reached. Dependencies are available at once; messaging logs the topics
// subscribed to; analytics logs the events it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

    public class FirebaseApp
    {
        static FirebaseApp defaultInstance;
        public static FirebaseApp DefaultInstance => defaultInstance ??= new FirebaseApp();
        FirebaseApp() { }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public string From { get; set; } = "";
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
    }

    public static class FirebaseMessaging
    {
        /// <summary>
        /// Neither event is ever raised in this stub, whereas Firebase raises them when a token or
        /// a message arrives.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public static Task SubscribeAsync(string topic)
        {
            Debug.Log("FirebaseMessaging: subscribed to " + topic);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unsubscribing is not logged and has no effect.
        /// </summary>
        public static Task UnsubscribeAsync(string topic) => Task.CompletedTask;
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name { get; }
        public object Value { get; }
        public Parameter(string name, string value) { Name = name; Value = value; }
        public Parameter(string name, long value) { Name = name; Value = value; }
        public Parameter(string name, double value) { Name = name; Value = value; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var values = new Dictionary<string, object>();
            foreach (var p in parameters) values[p.Name] = p.Value;
            Debug.Log("FirebaseAnalytics: " + name + string.Concat(values.Select(v => $" {v.Key}={v.Value}")));
        }
    }
}
