// The host's inspector: sets serialized fields (public or [SerializeField]) as the Unity editor would.
using System;
using System.Reflection;

namespace Example
{
    public static class Inspector
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static FieldInfo Field(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                // DeclaredOnly at each level while walking up the base types reaches private
                // fields of base classes, which a single GetField on the derived type does not
                // return; the most derived match wins.
                var field = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }
            // Throwing instead of returning null stops a caller with a misspelled name rather than
            // leaving the field unset.
            throw new MissingFieldException(type.Name, name);
        }

        /// <summary>
        /// The field is looked up on the target's runtime type, not on T, and the target is
        /// returned so calls can be chained.
        /// </summary>
        public static T Set<T>(T target, string name, object value)
        {
            Field(target.GetType(), name).SetValue(target, value);
            return target;
        }

        public static object Get(object target, string name) => Field(target.GetType(), name).GetValue(target);
    }
}
