// Stand-in for UnityEngine.AndroidJavaClass / AndroidJavaObject, a plain stand-in: no Java runs.
// Objects keep the values the game sets on them (an Intent's action, type and extras) and
// startActivity records a shared text (AndroidJavaObject.LastSharedText / LastSharedSubject).
// A static field reads as its own name (e.g. GetStatic<string>("EXTRA_TEXT") is "EXTRA_TEXT").
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Recorded by startActivity: what was last shared.</summary>
        public static string LastSharedText, LastSharedSubject;

        public string ClassName { get; }
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Constructor arguments are ignored, whereas Unity passes them to the Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        public void Call(string methodName, params object[] args) => Call<AndroidJavaObject>(methodName, args);

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "setAction": values["action"] = args[0]; break;
                case "setType": values["type"] = args[0]; break;
                case "putExtra": values[(string)args[0]] = args[1]; break;
                case "startActivity":
                    var intent = args[0] as AndroidJavaObject;
                    if (intent != null && intent.values.TryGetValue("EXTRA_INTENT", out var inner)) intent = (AndroidJavaObject)inner;
                    if (intent != null && intent.values.TryGetValue("EXTRA_TEXT", out var text))
                    {
                        LastSharedText = text as string;
                        LastSharedSubject = intent.values.TryGetValue("EXTRA_SUBJECT", out var subject) ? subject as string : null;
                        Debug.Log("Share: " + LastSharedSubject + " | " + LastSharedText);
                    }
                    break;
                default:
                    Debug.LogWarning("AndroidJavaObject: " + ClassName + "." + methodName + " is not available");
                    break;
            }
            // Every call returns this same object when T can hold it, else default. Unity returns
            // whatever the Java method returned.
            return this is T self ? self : default;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(string)) return (T)(object)fieldName;
            return (T)(object)new AndroidJavaObject(ClassName + "." + fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            var result = new AndroidJavaObject(ClassName);
            if (methodName == "createChooser")
            {
                result.values["EXTRA_INTENT"] = args[0];
                result.values["EXTRA_TITLE"] = args[1];
            }
            else Debug.LogWarning("AndroidJavaClass: " + ClassName + "." + methodName + " is not available");
            return (T)(object)result;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
