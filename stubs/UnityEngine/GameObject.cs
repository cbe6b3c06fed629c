// Stand-in for the Unity engine: GameObject, with names, tags, active state, components and the
// lookups by name and tag. What a scene or prefab would have held is answered with a blank
// placeholder (see Host).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        /// <summary>Set for objects that stand for what a scene or prefab held: lookups on them are answered with placeholders.</summary>
        internal bool sceneHeld;
        /// <summary>Set for prefab and art assets: not part of any scene, never updated.</summary>
        internal bool isAsset;
        internal bool dontDestroy;
        /// <summary>The object a placeholder was made for; it lives as long as its owner.</summary>
        internal GameObject placeholderOwner;
        Transform transformValue;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            tag = "Untagged";
            transformValue = new RectTransform();
            transformValue.AttachTo(this);
            components.Add(transformValue);
            Host.Register(this);
            foreach (Type t in componentTypes) AddComponent(t);
        }

        public string tag { get; set; }
        public int layer { get; set; }
        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transformValue; t != null; t = t.parentValue)
                    if (!t.gameObject.activeSelfValue) return false;
                return true;
            }
        }

        public void SetActive(bool value) { Host.SetActive(this, value); }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Host.AddComponent(this, type, false); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return sceneHeld ? Host.AddPlaceholderComponent(this, type) : null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (T found in Host.ComponentsInChildren<T>(this, includeInactive)) return found;
            return sceneHeld ? (T)(object)Host.AddPlaceholderComponent(this, typeof(T)) : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return new List<T>(Host.ComponentsInChildren<T>(this, includeInactive)).ToArray();
        }

        /// <summary>The first active object with this name, or with this path of names.</summary>
        public static GameObject Find(string name)
        {
            GameObject found = Host.FindByPath(name);
            return found ?? Host.PlaceholderRoot(name, null);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Host.LiveObjects())
                if (go.activeInHierarchy && go.tag == tag) return go;
            return Host.PlaceholderRoot(tag, tag);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Host.LiveObjects())
                if (go.activeInHierarchy && go.tag == tag) found.Add(go);
            return found.ToArray();
        }
    }
}
