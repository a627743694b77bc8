// The host's part: what the Unity editor gives a scene: objects with components, inspector values,
// settings assets loaded from the JSON files shipped with the game, blank placeholders for the art.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DoozyUI;
using UnityEngine;

namespace Example
{
    public static class Builder
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static GameObject Obj(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component =>
            Obj(name, parent, typeof(T)).GetComponent<T>();

        /// <summary>A DoozyUI element (a window or panel) with its canvas group.</summary>
        public static UIElement Element(string name, Transform parent, string elementName = null, string category = "Uncategorized")
        {
            var element = Obj(name, parent, typeof(CanvasGroup), typeof(UIElement)).GetComponent<UIElement>();
            element.elementName = elementName ?? name;
            element.elementCategory = category;
            return element;
        }

        /// <summary>A DoozyUI button whose clicks go to the scene's button listeners by name.</summary>
        public static UIButton Button(string buttonName, Transform parent)
        {
            var button = Obj(buttonName, parent, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button), typeof(UIButton)).GetComponent<UIButton>();
            button.buttonName = buttonName;
            return button;
        }

        /// <summary>Placeholder art: a blank 1x1 sprite.</summary>
        public static Sprite BlankSprite(string name = "blank")
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>A settings asset: a ScriptableObject filled from Data/Settings/NAME.json.</summary>
        public static T Asset<T>() where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = typeof(T).Name;
            string path = Path.Combine(AppContext.BaseDirectory, "Data", "Settings", typeof(T).Name + ".json");
            JsonUtility.FromJsonOverwrite(File.ReadAllText(path), asset);
            return asset;
        }

        /// <summary>Gives a refs class's unset fields blank objects of their types, as children named after them.</summary>
        public static T Fill<T>(T refs) where T : Component
        {
            for (var type = refs.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    if (field.IsStatic || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                        || field.GetValue(refs) as UnityEngine.Object != null)
                    {
                        continue;
                    }
                    var value = Blank(field.FieldType, field.Name, refs.transform);
                    if (value != null)
                    {
                        field.SetValue(refs, value);
                    }
                }
            }
            return refs;
        }

        static UnityEngine.Object Blank(Type type, string name, Transform parent)
        {
            if (type == typeof(GameObject))
            {
                return Obj(name, parent);
            }
            if (type == typeof(Transform))
            {
                return Obj(name, parent).transform;
            }
            if (type == typeof(RectTransform))
            {
                return Obj(name, parent, typeof(RectTransform)).GetComponent<RectTransform>();
            }
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var go = Obj(name, parent);
                if (type == typeof(UIElement))
                {
                    go.AddComponent<CanvasGroup>();
                }
                return go.AddComponent(type);
            }
            if (type == typeof(Sprite))
            {
                return BlankSprite(name);
            }
            return null;
        }
    }
}
