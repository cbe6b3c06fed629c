// Stand-in for the Unity engine: UnityEngine.Object, the base of every object the engine holds
// (game objects, components and assets), with the engine's null semantics for destroyed objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;
        int instanceId = ++nextInstanceId;
        string objectName;
        internal bool destroyed;

        public Object() { }

        /// <summary>An object made without a name has the empty name, as in the engine.</summary>
        public virtual string name { get { return objectName ?? ""; } set { objectName = value; } }

        /// <summary>A shallow copy with its own identity, used by Instantiate.</summary>
        internal Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextInstanceId;
            copy.destroyed = false;
            return copy;
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return this == o;
        }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Host.Destroy(obj, 0f); }
        public static void DontDestroyOnLoad(Object target) { Host.DontDestroyOnLoad(target); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Instantiate(original, null, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Host.Instantiate(original, position, rotation, null);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Host.FindObjects<T>()) return found;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return new List<T>(Host.FindObjects<T>()).ToArray(); }
    }

    /// <summary>An asset the engine loads and the game only holds (art, sound, data).</summary>
    public class ScriptableObject : Object
    {
    }
}
