// Stand-in for the Unity engine: the part of the engine that runs the game headless. It keeps the
// objects of the loaded scene, drives the frame loop and the life cycle of the behaviours,
// coroutines and Invoke, loads the scenes that the host program registered, and answers lookups
// of what the absent scenes and prefabs held with blank placeholders. Not a Unity API: the start
// (example/) and the tests call it to do the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        sealed class SceneEntry
        {
            public string name;
            public int buildIndex;
            public Action build;
        }

        sealed class CoroutineState
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string methodName;
            public object waitingFor;
            public int readyAfterFrame;
            public float resumeAt;
            public Coroutine handle;
            public bool done;
        }

        sealed class ClipState
        {
            public Animator animator;
            public string name;
            public float remaining;
            public string[] events;
        }

        sealed class InvokeState
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
            public float repeatRate;
            public bool cancelled;
        }

        static readonly Dictionary<string, SceneEntry> scenesByName = new Dictionary<string, SceneEntry>();
        static readonly Dictionary<int, SceneEntry> scenesByIndex = new Dictionary<int, SceneEntry>();
        static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
        static readonly HashSet<string> prefabTags = new HashSet<string>();
        static readonly Dictionary<string, GameObject> loadedPrefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<Type, Type> concreteTypes = new Dictionary<Type, Type>();

        static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<CoroutineState> coroutines = new List<CoroutineState>();
        static List<InvokeState> invokes = new List<InvokeState>();
        static readonly Dictionary<string, ClipState> clips = new Dictionary<string, ClipState>();
        static List<ClipState> playingClips = new List<ClipState>();
        static List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
        static List<Object> endOfFrameDestroys = new List<Object>();
        static List<MonoBehaviour> deferredAwakes;
        static List<Component> deferredFills;
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        static SceneEntry activeScene = new SceneEntry { name = "", buildIndex = -1 };
        static SceneEntry pendingScene;
        static AsyncOperation pendingOperation;
        static readonly List<AsyncOperation> asyncOperations = new List<AsyncOperation>();
        static float fixedAccumulator;

        /// <summary>Seconds of game time that one frame advances, before Time.timeScale.</summary>
        public static float FrameStep = 1f / 60f;
        /// <summary>The exceptions that project code threw inside the frame loop, in order.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Raised after a scene was loaded, with its name.</summary>
        public static event Action<string> SceneLoaded;

        static Host()
        {
            concreteTypes[typeof(Renderer)] = typeof(MeshRenderer);
            concreteTypes[typeof(Collider)] = typeof(BoxCollider);
            concreteTypes[typeof(Component)] = typeof(Transform);
        }

        #region registration by the host program

        /// <summary>Registers a scene: its build index and what it holds, built when the scene loads.</summary>
        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            SceneEntry entry = new SceneEntry { name = name, buildIndex = buildIndex, build = build };
            scenesByName[name] = entry;
            scenesByIndex[buildIndex] = entry;
        }

        /// <summary>Registers what a prefab in Resources holds; its tag no longer gets placeholders.</summary>
        public static void RegisterPrefab(string path, string tag, Action<GameObject> build)
        {
            prefabs[path] = build;
            if (tag != null) prefabTags.Add(tag);
        }

        /// <summary>The name of the default state, whose clip an animator plays when its object is activated.</summary>
        public const string EntryState = "Entry";

        /// <summary>
        /// Registers the clip that a trigger, bool or state of this name (or EntryState) starts on an
        /// animator whose object holds the behaviour: the clip's length and the events it sends, in
        /// order, at its end.
        /// </summary>
        public static void RegisterClip(Type behaviour, string name, float length, params string[] events)
        {
            clips[behaviour.FullName + "/" + name] = new ClipState { remaining = length, events = events };
        }

        /// <summary>An object that the loading scene holds, with these components, their references filled with placeholders.</summary>
        public static GameObject CreateSceneObject(string name, string tag, params Type[] componentTypes)
        {
            GameObject go = new GameObject(name);
            go.sceneHeld = true;
            if (tag != null) go.tag = tag;
            foreach (Type t in componentTypes) AddComponent(go, t, true);
            return go;
        }

        /// <summary>The object holds only what it holds now: lookups on it get no placeholders.</summary>
        public static GameObject Seal(GameObject go)
        {
            go.sceneHeld = false;
            return go;
        }

        /// <summary>A child that the scene or prefab holds under parent.</summary>
        public static GameObject CreateSceneChild(Transform parent, string name, params Type[] componentTypes)
        {
            GameObject go = PlaceholderChild(parent, name).gameObject;
            foreach (Type t in componentTypes) AddComponent(go, t, true);
            return go;
        }

        /// <summary>Loads a scene at once, as the engine does with the first scene.</summary>
        public static void LoadFirstScene(string name)
        {
            SceneEntry entry;
            if (!scenesByName.TryGetValue(name, out entry)) throw new ArgumentException("Scene " + name + " is not registered");
            LoadSceneNow(entry);
        }

        /// <summary>Runs frames.</summary>
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds or the count is spent; true when it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Destroys every object and forgets coroutines, invokes and registered scenes: a fresh engine.</summary>
        public static void Reset()
        {
            // What the game holds is destroyed as on quitting, so the game's singletons let go of it.
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentValue == null) DestroyNow(go);
            foreach (GameObject prefab in loadedPrefabs.Values) MarkDestroyed(prefab.transform);
            Application.QuitRequested = false;
            objects = new List<GameObject>();
            behaviours = new List<MonoBehaviour>();
            coroutines = new List<CoroutineState>();
            invokes = new List<InvokeState>();
            clips.Clear();
            playingClips = new List<ClipState>();
            delayedDestroys = new List<KeyValuePair<float, Object>>();
            endOfFrameDestroys = new List<Object>();
            deferredAwakes = null;
            deferredFills = null;
            scenesByName.Clear();
            scenesByIndex.Clear();
            prefabs.Clear();
            prefabTags.Clear();
            loadedPrefabs.Clear();
            asyncOperations.Clear();
            pendingScene = null;
            pendingOperation = null;
            activeScene = new SceneEntry { name = "", buildIndex = -1 };
            fixedAccumulator = 0;
            Exceptions.Clear();
            Time.ResetClock();
            Input.Clear();
            Physics.Clear();
            RenderSettings.Reset();
            AudioListener.volume = 1f;
        }

        #endregion

        #region frame loop

        /// <summary>One frame: a pending scene load, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame.</summary>
        public static void Frame()
        {
            ProcessPendingScene();
            Time.Advance(FrameStep);
            for (int i = 0; i < Input.touchCount; i++)
                if (Input.GetTouch(i).phase == TouchPhase.Began) EventSystems.EventSystem.Deselect();
            RunStarts();

            fixedAccumulator += Time.deltaTime;
            int fixedSteps = 0;
            // Unity limits catch-up through Time.maximumDeltaTime rather than a fixed count of
            // steps; here at most five fixed steps run in one frame, and any time still owed after
            // the fifth is dropped.
            while (fixedAccumulator >= Time.fixedDeltaTime && fixedSteps < 5 && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                fixedSteps++;
                Time.inFixedTimeStep = true;
                foreach (MonoBehaviour b in Running()) Send(b, "FixedUpdate");
                Physics.Step();
                Time.inFixedTimeStep = false;
                ResumeCoroutines(s => s.waitingFor is WaitForFixedUpdate);
            }
            if (fixedSteps == 5) fixedAccumulator = 0;

            RunStarts();
            foreach (MonoBehaviour b in Running()) Send(b, "Update");
            RunInvokes();
            RunClips();
            ResumeCoroutines(IsReadyAfterUpdate);
            foreach (AsyncOperation op in asyncOperations.ToArray()) op.FrameElapsed();
            asyncOperations.RemoveAll(op => op.isDone);

            RunStarts();
            foreach (MonoBehaviour b in Running()) Send(b, "LateUpdate");
            // Unity calls OnGUI several times in a frame, once for each GUI event such as layout
            // and repaint; here it is sent once per frame, with no event behind it.
            foreach (MonoBehaviour b in Running()) Send(b, "OnGUI");
            ResumeCoroutines(s => s.waitingFor is WaitForEndOfFrame);

            // In Unity, a destroy asked for during Update or LateUpdate takes effect before
            // rendering, so OnGUI and end-of-frame coroutines no longer see the object; here every
            // pending destroy waits for this last step of the frame.
            RunDestroys();
            Input.EndFrame();
        }

        static bool IsReadyAfterUpdate(CoroutineState s)
        {
            object w = s.waitingFor;
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= s.resumeAt;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= s.resumeAt;
            if (w is Coroutine) return ((Coroutine)w).state == null || ((CoroutineState)((Coroutine)w).state).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            return Time.frameCount > s.readyAfterFrame;
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.enabledValue && b.gameObject.activeInHierarchy && !IsAsset(b.gameObject)) yield return b;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started || !b.awoken || b.destroyed || !b.enabledValue || !b.gameObject.activeInHierarchy || IsAsset(b.gameObject)) continue;
                b.started = true;
                object result = Send(b, "Start");
                if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result, "Start");
            }
        }

        static void RunInvokes()
        {
            foreach (InvokeState inv in invokes.ToArray())
            {
                if (inv.cancelled || inv.owner.destroyed) { inv.cancelled = true; continue; }
                if (Time.time < inv.time) continue;
                if (inv.repeatRate > 0) inv.time += inv.repeatRate;
                else inv.cancelled = true;
                InvokeMethod(inv.owner, inv.methodName, new object[0]);
            }
            invokes.RemoveAll(i => i.cancelled);
        }

        /// <summary>Starts the registered clips of this name for the behaviours on the animator's object; any other name leaves the default state.</summary>
        internal static void StartClip(Animator animator, string name)
        {
            if (animator.gameObject == null) return;
            if (name != EntryState) playingClips.RemoveAll(c => c.animator == animator && c.name == EntryState);
            foreach (Component c in animator.gameObject.components.ToArray())
                for (Type t = c.GetType(); t != null && t.Assembly != typeof(Host).Assembly; t = t.BaseType)
                {
                    ClipState clip;
                    if (clips.TryGetValue(t.FullName + "/" + name, out clip))
                        playingClips.Add(new ClipState { animator = animator, name = name, remaining = clip.remaining, events = clip.events });
                }
        }

        static void RunClips()
        {
            foreach (ClipState clip in playingClips.ToArray())
            {
                Animator a = clip.animator;
                if (a.destroyed || !a.isActiveAndEnabled) { playingClips.Remove(clip); continue; }
                clip.remaining -= Time.deltaTime * a.speed;
                if (clip.remaining > 0) continue;
                playingClips.Remove(clip);
                // Unity fires each animation event at its own time within the clip; here all of a
                // clip's events go out together once its whole length has elapsed.
                foreach (string e in clip.events)
                    if (!a.destroyed && a.isActiveAndEnabled) SendToObject(a.gameObject, e);
            }
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<float, Object> d in delayedDestroys.ToArray())
                if (Time.time >= d.Key) { delayedDestroys.Remove(d); endOfFrameDestroys.Add(d.Value); }
            while (endOfFrameDestroys.Count > 0)
            {
                Object[] now = endOfFrameDestroys.ToArray();
                endOfFrameDestroys.Clear();
                foreach (Object o in now) DestroyNow(o);
            }
            if (objects.Exists(o => o.destroyed)) objects.RemoveAll(o => o.destroyed);
            if (behaviours.Exists(b => b.destroyed)) behaviours.RemoveAll(b => b.destroyed);
        }

        #endregion

        #region messages

        /// <summary>Calls a life-cycle message or a named method if the behaviour has it; an exception is logged and kept.</summary>
        public static object Send(MonoBehaviour target, string message, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), message, args.Length);
            if (method == null) return null;
            return Call(target, method, args);
        }

        /// <summary>Sends a message to each behaviour of the object that has the method, as SendMessage does.</summary>
        internal static void SendToObject(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && ((MonoBehaviour)c).awoken && !c.destroyed) Send((MonoBehaviour)c, message, args);
        }

        internal static object InvokeMethod(MonoBehaviour target, string methodName, object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, args.Length);
            if (method == null)
            {
                Debug.LogError("Trying to call method " + target.GetType().Name + "." + methodName + " that does not exist");
                return null;
            }
            return Call(target, method, args);
        }

        static object Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Logs an exception thrown by project code and keeps it in Exceptions.</summary>
        static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsAbstract) { found = m; break; }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        #endregion

        #region objects and components

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static bool IsAsset(GameObject go)
        {
            return go.transform.root.gameObject.isAsset;
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !IsAsset(go)) yield return go;
        }

        internal static IEnumerable<T> FindObjects<T>() where T : Object
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T) yield return (T)(Object)go;
                foreach (Component c in go.components.ToArray())
                    if (c is T && !c.destroyed) yield return (T)(Object)c;
            }
        }

        internal static Component AddComponent(GameObject go, Type type, bool fillReferences)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                Type concrete;
                if (!concreteTypes.TryGetValue(type, out concrete)) return null;
                type = concrete;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.AttachTo(go);
            go.components.Add(c);
            // An image that a scene or prefab held shows a blank sprite, named after its object.
            if (fillReferences && c is UI.Image) ((UI.Image)c).sprite = new Sprite { name = go.name };
            if (fillReferences && deferredFills != null) deferredFills.Add(c);
            else if (fillReferences) FillReferences(c, 0);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Add(mb);
                if (deferredAwakes != null) deferredAwakes.Add(mb);
                else if (go.activeInHierarchy && !IsAsset(go)) AwakeAndEnable(mb);
            }
            return c;
        }

        internal static Component AddPlaceholderComponent(GameObject go, Type type)
        {
            if (type == typeof(GameObject)) return null;
            if (!typeof(Component).IsAssignableFrom(type) && !type.IsInterface) return null;
            return AddComponent(go, type, true);
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabledValue && !mb.onEnableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Send(mb, "OnDisable");
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledValue == value) return;
            b.enabledValue = value;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken || !mb.gameObject.activeInHierarchy || IsAsset(mb.gameObject)) return;
            if (value) AwakeAndEnable(mb);
            else Disable(mb);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfValue == value) return;
            bool wasActive = go.activeInHierarchy;
            go.activeSelfValue = value;
            ActiveStateMayHaveChanged(go, wasActive);
        }

        internal static void ActiveStateMayHaveChanged(GameObject go, bool wasActive)
        {
            bool nowActive = go.activeInHierarchy;
            if (wasActive == nowActive || IsAsset(go)) return;
            if (nowActive)
                foreach (Animator animator in ComponentsInChildren<Animator>(go, false))
                    if (animator.enabledValue) StartClip(animator, EntryState);
            foreach (MonoBehaviour mb in BehavioursInHierarchy(go))
            {
                if (nowActive)
                {
                    if (!mb.gameObject.activeInHierarchy) continue;
                    if (deferredAwakes != null && !mb.awoken) continue;
                    AwakeAndEnable(mb);
                }
                else
                {
                    Disable(mb);
                    StopAllCoroutines(mb);
                }
            }
        }

        static List<MonoBehaviour> BehavioursInHierarchy(GameObject go)
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            CollectBehaviours(go.transform, found);
            return found;
        }

        static void CollectBehaviours(Transform t, List<MonoBehaviour> found)
        {
            foreach (Component c in t.gameObject.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) found.Add((MonoBehaviour)c);
            foreach (Transform child in t.children.ToArray()) CollectBehaviours(child, found);
        }

        internal static IEnumerable<T> ComponentsInChildren<T>(GameObject go, bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectComponents(go.transform, includeInactive, found);
            return found;
        }

        static void CollectComponents<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components)
                if (!c.destroyed && c is T) found.Add((T)(object)c);
            foreach (Transform child in t.children) CollectComponents(child, includeInactive, found);
        }

        internal static GameObject FindByPath(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject go in LiveObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.transform;
                bool matches = true;
                for (int i = parts.Length - 2; i >= 0 && matches; i--)
                {
                    t = t.parentValue;
                    matches = t != null && t.name == parts[i];
                }
                if (matches && (!path.StartsWith("/") || t.parentValue == null)) return go;
            }
            return null;
        }

        /// <summary>A blank object standing for what the absent scene held under this name or tag, or null for a prefab's tag.</summary>
        internal static GameObject PlaceholderRoot(string name, string tag)
        {
            if (tag != null && prefabTags.Contains(tag)) return null;
            string[] parts = name.TrimStart('/').Split('/');
            // Unity's GameObject.Find and FindGameObjectWithTag give null when nothing matches;
            // here a blank object is built instead, with a chain of children when the name is a
            // path.
            GameObject root = new GameObject(parts[0]);
            root.sceneHeld = true;
            if (tag != null) root.tag = tag;
            Transform leaf = root.transform;
            for (int i = 1; i < parts.Length; i++) leaf = PlaceholderChild(leaf, parts[i]);
            return leaf.gameObject;
        }

        internal static Transform PlaceholderChild(Transform parent, string name)
        {
            GameObject child = new GameObject(name);
            child.sceneHeld = true;
            child.transform.SetParent(parent, false);
            return child.transform;
        }

        /// <summary>Fills the null references a scene or prefab would have set on a component with blank placeholders.</summary>
        static void FillReferences(Component c, int depth)
        {
            Type type = c.GetType();
            if (type.Assembly == typeof(Host).Assembly) return;
            for (Type t = type; t != null && t.Assembly != typeof(Host).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(c) != null) continue;
                    object value = Placeholder(f.FieldType, f.Name, c.gameObject, depth);
                    if (value != null) f.SetValue(c, value);
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            // Unity still serializes a field marked HideInInspector and keeps its value; here such
            // a field gets no placeholder, though CopySerializedFields still copies the public
            // ones.
            if (f.IsDefined(typeof(HideInInspector), true)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static object Placeholder(Type fieldType, string name, GameObject owner, int depth)
        {
            if (fieldType.IsArray)
                return IsSerializable(fieldType.GetElementType()) ? Array.CreateInstance(fieldType.GetElementType(), 0) : null;
            if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(fieldType.GetGenericArguments()[0]) ? Activator.CreateInstance(fieldType) : null;
            if (!typeof(Object).IsAssignableFrom(fieldType))
            {
                if (fieldType.IsClass && fieldType.IsSerializable && fieldType != typeof(string) && !typeof(Delegate).IsAssignableFrom(fieldType)
                    && fieldType.GetConstructor(Type.EmptyTypes) != null && fieldType.Assembly != typeof(Host).Assembly)
                    return Activator.CreateInstance(fieldType);
                return null;
            }
            if (depth >= 2) return null;
            if (typeof(Component).IsAssignableFrom(fieldType) && fieldType.Assembly != typeof(Host).Assembly)
            {
                // A reference to one of the project's behaviours points at the one the scene holds;
                // none is invented where the scene holds none.
                if (IsAsset(owner)) return null;
                foreach (GameObject go in LiveObjects())
                    foreach (Component held in go.components)
                        if (!held.destroyed && fieldType.IsInstanceOfType(held)) return held;
                return null;
            }
            if (fieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(fieldType))
            {
                GameObject go;
                if (IsAsset(owner))
                    go = PlaceholderChild(owner.transform, name).gameObject;
                else
                {
                    // A blank holder stands for what the object sat under in the scene.
                    GameObject holder = new GameObject(name + " parent");
                    holder.sceneHeld = true;
                    holder.placeholderOwner = owner;
                    go = PlaceholderChild(holder.transform, name).gameObject;
                }
                if (fieldType == typeof(GameObject)) return go;
                if (fieldType == typeof(Transform) || fieldType == typeof(RectTransform)) return go.transform;
                Type concrete = fieldType;
                if (concrete.IsAbstract && !concreteTypes.TryGetValue(concrete, out concrete)) return null;
                Component added = AddComponent(go, concrete, false);
                if (added != null) FillReferences(added, depth + 1);
                return added;
            }
            if (typeof(TextAsset).IsAssignableFrom(fieldType) || fieldType.IsAbstract) return null;
            if (fieldType.Assembly != typeof(Host).Assembly) return null;
            if (fieldType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            Object asset = (Object)Activator.CreateInstance(fieldType, true);
            asset.name = name;
            return asset;
        }

        static bool IsSerializable(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsSerializable;
        }

        #endregion

        #region destroy

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (t > 0) delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else if (!endOfFrameDestroys.Contains(obj)) endOfFrameDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<MonoBehaviour> all = BehavioursInHierarchy(go);
                foreach (MonoBehaviour mb in all) Disable(mb);
                foreach (MonoBehaviour mb in all)
                {
                    StopAllCoroutines(mb);
                    CancelInvoke(mb, null);
                    if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                }
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                go.transform.parentValue = null;
                MarkDestroyed(go.transform);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform) return;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Disable(mb);
                    StopAllCoroutines(mb);
                    CancelInvoke(mb, null);
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                c.destroyed = true;
                if (c.gameObject != null) c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void MarkDestroyed(Transform t)
        {
            foreach (Transform child in t.children.ToArray()) MarkDestroyed(child);
            foreach (Component c in t.gameObject.components) c.destroyed = true;
            t.gameObject.destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            // Unity logs a warning and keeps nothing when the object is not a root; here the root
            // above it is marked instead, so its whole hierarchy survives the next load.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        #endregion

        #region instantiate

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component == null)
            {
                Object copy = original.CloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? component.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<MonoBehaviour> outer = deferredAwakes;
            deferredAwakes = new List<MonoBehaviour>();
            GameObject root = CloneObjects(source, null, map);
            root.name = source.name + "(Clone)";
            CloneComponents(source, map);
            List<MonoBehaviour> toAwake = deferredAwakes;
            deferredAwakes = outer;
            if (parent != null) root.transform.SetParent(parent, false);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (outer != null) outer.AddRange(toAwake);
            else
                foreach (MonoBehaviour mb in toAwake)
                    if (mb.gameObject.activeInHierarchy && !IsAsset(mb.gameObject)) AwakeAndEnable(mb);
            return go != null ? (Object)root : map[component];
        }

        static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.sceneHeld = source.sceneHeld;
            copy.activeSelfValue = source.activeSelfValue;
            Transform t = copy.transform, s = source.transform;
            if (parent != null) { t.parentValue = parent; parent.children.Add(t); }
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            RectTransform rs = (RectTransform)s, rt = (RectTransform)t;
            rt.sizeDelta = rs.sizeDelta;
            rt.anchorMin = rs.anchorMin;
            rt.anchorMax = rs.anchorMax;
            rt.pivot = rs.pivot;
            map[source] = copy;
            map[s] = t;
            foreach (Transform child in s.children.ToArray())
                if (!child.destroyed) CloneObjects(child.gameObject, t, map);
            return copy;
        }

        static void CloneComponents(GameObject source, Dictionary<Object, Object> map)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            CollectClones(source.transform, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                if (p.Key.GetType().Assembly == typeof(Host).Assembly) p.Value.OnCloned(map);
                else CopySerializedFields(p.Key, p.Value, p.Key.GetType(), map);
            }
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                MonoBehaviour mb = p.Value as MonoBehaviour;
                if (mb == null) continue;
                behaviours.Add(mb);
                deferredAwakes.Add(mb);
            }
        }

        static void CollectClones(Transform s, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copyGo = (GameObject)map[s.gameObject];
            foreach (Component c in s.gameObject.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                Component copy;
                if (c.GetType().Assembly == typeof(Host).Assembly)
                {
                    copy = (Component)c.CloneObject();
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    Behaviour b = c as Behaviour;
                    if (b != null) ((Behaviour)copy).enabledValue = b.enabledValue;
                }
                copy.AttachTo(copyGo);
                MonoBehaviour mb = copy as MonoBehaviour;
                if (mb != null) { mb.awoken = false; mb.started = false; mb.onEnableCalled = false; }
                copyGo.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in s.children.ToArray())
                if (!child.destroyed) CollectClones(child, map, pairs);
        }

        static void CopySerializedFields(object source, object target, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t.Assembly != typeof(Host).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) || f.IsDefined(typeof(HideInInspector), true) && !f.IsInitOnly && !f.IsNotSerialized && f.IsPublic)
                        f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        internal static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsClass && type.IsSerializable && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type)
                && type.Assembly != typeof(Host).Assembly && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(value), map));
                return copy;
            }
            return value;
        }

        #endregion

        #region prefabs and art

        /// <summary>The asset for a Resources path: a registered prefab, or a blank placeholder of the asked type.</summary>
        internal static Object LoadAsset(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab;
                if (!loadedPrefabs.TryGetValue(path, out prefab) || prefab.destroyed)
                {
                    prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                    prefab.isAsset = true;
                    prefab.sceneHeld = true;
                    Action<GameObject> build;
                    // Unity's Resources.Load gives null for a path with no asset; here a path with
                    // no registered prefab still yields a blank prefab object.
                    if (prefabs.TryGetValue(path, out build)) build(prefab);
                    loadedPrefabs[path] = prefab;
                }
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
                return prefab;
            }
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            return asset;
        }

        /// <summary>Adds components to a prefab being built, as the prefab held them.</summary>
        public static Component AddPrefabComponent(GameObject prefab, Type type)
        {
            return AddComponent(prefab, type, true);
        }

        #endregion

        #region coroutines and invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            CoroutineState state = new CoroutineState { owner = owner, routine = routine, methodName = methodName };
            state.handle = new Coroutine(state);
            coroutines.Add(state);
            Step(state);
            return state.handle;
        }

        static void Step(CoroutineState state)
        {
            bool more;
            try
            {
                more = state.routine.MoveNext();
            }
            catch (Exception e)
            {
                ReportException(e);
                more = false;
            }
            if (!more || state.done)
            {
                state.done = true;
                coroutines.Remove(state);
                return;
            }
            object y = state.routine.Current;
            state.waitingFor = y;
            state.readyAfterFrame = Time.frameCount;
            if (y is WaitForSeconds) state.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
            else if (y is WaitForSecondsRealtime) state.resumeAt = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).seconds;
            else if (y is IEnumerator)
            {
                Coroutine child = StartCoroutine(state.owner, (IEnumerator)y, null);
                state.waitingFor = child;
                if (child == null || ((CoroutineState)child.state).done) Step(state);
            }
            else if (y is Coroutine && (((Coroutine)y).state == null || ((CoroutineState)((Coroutine)y).state).done))
                state.waitingFor = null;
        }

        static void ResumeCoroutines(Predicate<CoroutineState> ready)
        {
            foreach (CoroutineState s in coroutines.ToArray())
            {
                if (s.done) continue;
                if (s.owner.destroyed || !s.owner.gameObject.activeInHierarchy) { s.done = true; coroutines.Remove(s); continue; }
                if (ready(s)) Step(s);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (CoroutineState s in coroutines.ToArray())
            {
                if (s.owner != owner) continue;
                bool match = routine is Coroutine ? s.handle == routine
                    : routine is string ? s.methodName == (string)routine
                    : ReferenceEquals(s.routine, routine);
                if (match) { s.done = true; coroutines.Remove(s); }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (CoroutineState s in coroutines.ToArray())
                if (s.owner == owner) { s.done = true; coroutines.Remove(s); }
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            invokes.Add(new InvokeState { owner = owner, methodName = methodName, time = Time.time + time, repeatRate = repeatRate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeState i in invokes)
                if (i.owner == owner && (methodName == null || i.methodName == methodName)) i.cancelled = true;
        }

        #endregion

        #region scenes

        internal static void Track(AsyncOperation op) { asyncOperations.Add(op); }

        internal static Scene ActiveScene { get { return new Scene(activeScene.name, activeScene.buildIndex); } }

        internal static AsyncOperation RequestScene(string name, int buildIndex, bool async)
        {
            SceneEntry entry = null;
            if (name != null) scenesByName.TryGetValue(name, out entry);
            else scenesByIndex.TryGetValue(buildIndex, out entry);
            if (entry == null)
            {
                Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            if (!async)
            {
                pendingScene = entry;
                pendingOperation = null;
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.onActivate = () => { pendingScene = entry; pendingOperation = op; };
            asyncOperations.Add(op);
            return op;
        }

        static void ProcessPendingScene()
        {
            if (pendingScene == null) return;
            SceneEntry entry = pendingScene;
            AsyncOperation op = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            LoadSceneNow(entry);
            if (op != null) op.Complete();
        }

        static bool KeptOnLoad(GameObject root)
        {
            for (int guard = 0; root != null && guard < 32; guard++)
            {
                if (root.dontDestroy) return true;
                if (root.placeholderOwner == null || root.placeholderOwner.destroyed) return false;
                root = root.placeholderOwner.transform.root.gameObject;
            }
            return false;
        }

        static void LoadSceneNow(SceneEntry entry)
        {
            foreach (GameObject go in LiveObjects())
                if (go.transform.parentValue == null && !KeptOnLoad(go)) DestroyNow(go);
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            activeScene = entry;
            Time.SceneLoaded();
            List<MonoBehaviour> outer = deferredAwakes;
            deferredAwakes = new List<MonoBehaviour>();
            deferredFills = new List<Component>();
            try
            {
                if (entry.build != null) entry.build();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            // References are filled once the whole scene stands, so they can point at what it holds.
            List<Component> toFill = deferredFills;
            deferredFills = null;
            foreach (Component c in toFill)
                if (!c.destroyed) FillReferences(c, 0);
            List<MonoBehaviour> toAwake = deferredAwakes;
            deferredAwakes = outer;
            foreach (MonoBehaviour mb in toAwake)
                if (mb.gameObject.activeInHierarchy && !IsAsset(mb.gameObject)) AwakeAndEnable(mb);
            Debug.Log("[engine] scene loaded: " + entry.name + " (build index " + entry.buildIndex + ")");
            // Behaviours added while the message goes round get it too.
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.awoken && !b.destroyed && b.enabledValue && b.gameObject.activeInHierarchy && !IsAsset(b.gameObject))
                    Send(b, "OnLevelWasLoaded", entry.buildIndex);
            }
            if (SceneLoaded != null) SceneLoaded(entry.name);
        }

        /// <summary>Sends OnApplicationPause or OnApplicationQuit to every running behaviour, as the device would.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy && !IsAsset(b.gameObject)) Send(b, message, args);
        }

        #endregion
    }
}
