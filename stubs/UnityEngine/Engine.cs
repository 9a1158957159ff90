// Stand-in for the Unity player loop: scenes, object life (messages found by reflection),
// coroutines, the frame loop with its fixed step, and the small host API that the start (player/)
// and the tests use to register scenes and assets, step frames and feed input. Not a Unity type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps scenes, awake behaviours, coroutines and pending destructions in static lists. The
    /// host registers scenes and resources, and each Step first finishes the deferred work of the
    /// last frame, then runs Start, the fixed steps, Update, coroutines, tickers and LateUpdate,
    /// and ends the frame again. Messages are found by name through reflection and cached per type.
    /// Instantiate copies public and [SerializeField] fields and points references inside the
    /// cloned tree at their copies.
    /// </summary>
    public static class Engine
    {
        internal sealed class SceneData
        {
            public string name;
            public int buildIndex;
            public readonly List<GameObject> roots = new List<GameObject>();
            public bool loaded = true;
        }

        sealed class SceneEntry { public string name; public int buildIndex; public Action build; }

        static readonly Dictionary<string, SceneEntry> s_Scenes = new Dictionary<string, SceneEntry>();
        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        internal static SceneData dontDestroyScene;
        static SceneData s_Active;
        static SceneData s_Building;
        static int s_Suspend;
        static bool s_BuildingAsset;
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<Action> s_EndOfFrame = new List<Action>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Action<float>> s_Tickers = new List<Action<float>>();
        static readonly Dictionary<string, Func<Object>> s_Resources = new Dictionary<string, Func<Object>>();
        static readonly HashSet<long> s_Touching = new HashSet<long>();
        static float s_FixedAccumulator;

        /// <summary>Exceptions thrown by game code inside messages and coroutines (logged, as Unity does).</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static bool quitRequested { get; internal set; }
        /// <summary>Where Resources.Load finds TextAssets ("Resources" folder beside the program).</summary>
        public static string resourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        static Engine() { Reset(); }

        #region host API

        /// <summary>Forgets every scene, object, coroutine, tween and registration; time starts again.</summary>
        public static void Reset()
        {
            foreach (GameObject go in allLiveObjects())
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Scenes.Clear(); s_Loaded.Clear(); s_PendingDestroy.Clear(); s_EndOfFrame.Clear();
            s_Behaviours.Clear(); s_Coroutines.Clear(); s_Tickers.Clear(); s_Resources.Clear(); s_Touching.Clear();
            exceptions.Clear();
            quitRequested = false;
            s_Suspend = 0; s_BuildingAsset = false; s_Building = null; s_FixedAccumulator = 0f;
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
            s_Loaded.Add(dontDestroyScene);
            s_Active = null;
            Time.reset();
            Input.reset();
            LayerMask.s_Names.Clear();
            LayerMask.s_Names.AddRange(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" });
            PlayerPrefs.reload();
            SceneManager.reset();
            DG.Tweening.DOTween.KillAll();
            Purchasing.UnityPurchasing.SetPaidForTests(false);
            Purchasing.Security.CrossPlatformValidator.reset();
        }

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            s_Scenes[name] = new SceneEntry { name = name, buildIndex = buildIndex, build = build };
        }

        /// <summary>What Resources.Load(path) serves, made once on first load.</summary>
        public static void RegisterResource(string path, Func<Object> make)
        {
            Object made = null;
            s_Resources[path] = () => made ?? (made = make());
        }

        public static void RegisterLayer(int index, string name)
        {
            while (LayerMask.s_Names.Count <= index) LayerMask.s_Names.Add("");
            LayerMask.s_Names[index] = name;
        }

        /// <summary>Builds an asset (a prefab): its objects belong to no scene and get no messages.</summary>
        public static GameObject CreateAsset(Func<GameObject> build)
        {
            bool was = s_BuildingAsset;
            s_BuildingAsset = true;
            try { return build(); }
            finally { s_BuildingAsset = was; }
        }

        /// <summary>Loads a scene at once (the start's first scene).</summary>
        public static void LoadFirstScene(string name)
        {
            SceneManager.LoadScene(name);
            runEndOfFrame();
        }

        /// <summary>One frame of dt seconds of real time; what the host did since the last (a click) ends its frame first.</summary>
        public static void Step(float dt)
        {
            runEndOfFrame();
            Time.s_UnscaledDelta = dt;
            float scaled = dt * Time.timeScale;
            runStarts();
            s_FixedAccumulator += scaled;
            // Every whole fixed step held in the accumulated scaled time is run, with no upper
            // bound: if fixedDeltaTime is 0.02, a 1 s Step runs 50 of them. Unity instead caps the
            // time one frame can add by Time.maximumDeltaTime.
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixed = true;
                foreach (MonoBehaviour b in liveBehaviours()) invoke(b, "FixedUpdate");
                // Coroutines waiting on WaitForFixedUpdate resume here, before Physics2D.simulate,
                // while in Unity they resume after the physics step and its trigger and collision
                // messages.
                resumeCoroutines(true);
                Physics2D.simulate(s_Touching);
                Time.s_InFixed = false;
            }
            Time.s_Time += scaled;
            Time.s_Delta = scaled;
            Time.s_FrameCount++;
            foreach (MonoBehaviour b in liveBehaviours()) invoke(b, "Update");
            resumeCoroutines(false);
            foreach (Action<float> tick in s_Tickers.ToArray()) tick(scaled);
            foreach (MonoBehaviour b in liveBehaviours()) invoke(b, "LateUpdate");
            runEndOfFrame();
            Input.endFrame();
        }

        /// <summary>Steps frames of 1/60 s until the seconds have passed (or the game quits).</summary>
        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-5f && !quitRequested; t += 1f / 60f) Step(1f / 60f);
        }

        /// <summary>Steps until the condition holds; false when it didn't within the seconds.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds && !quitRequested; t += 1f / 60f)
            {
                if (condition()) return true;
                Step(1f / 60f);
            }
            return condition();
        }

        internal static bool tryResource(string path, out Object asset)
        {
            asset = s_Resources.TryGetValue(path, out Func<Object> make) ? make() : null;
            return asset != null;
        }

        public static IEnumerable<GameObject> allRoots()
        {
            foreach (SceneData s in s_Loaded.ToArray()) foreach (GameObject go in s.roots.ToArray()) yield return go;
        }

        /// <summary>A click on a Button (if interactable and active) or a Toggle (flips isOn).</summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            UI.Button b = go.GetComponent<UI.Button>();
            if (b != null && b.IsInteractable()) { b.onClick.Invoke(); return true; }
            UI.Toggle tg = go.GetComponent<UI.Toggle>();
            if (tg != null && tg.IsInteractable()) { tg.isOn = !tg.isOn; return true; }
            return false;
        }

        public static void PressKey(KeyCode key) { Input.s_KeysNext.Add(key); }

        /// <summary>A tap at a screen point: Began in the next frame, Ended in the one after.</summary>
        public static void Touch(Vector2 screenPosition) { Input.s_TapsNext.Add(screenPosition); }

        /// <summary>Where a world point is seen on the screen through the main camera.</summary>
        public static Vector2 WorldToScreenPoint(Vector3 world)
        {
            Camera cam = Camera.main;
            if (cam == null) return world;
            float unitsPerPixel = 2f * cam.orthographicSize / Screen.height;
            Vector3 d = world - cam.transform.position;
            return new Vector2(Screen.width / 2f + d.x / unitsPerPixel, Screen.height / 2f + d.y / unitsPerPixel);
        }

        #endregion

        #region scenes

        internal static SceneData activeScene { get { return s_Active; } }

        internal static SceneData sceneForNewObjects()
        {
            if (s_BuildingAsset) return null;
            if (s_Building != null) return s_Building;
            if (s_Active == null)
            {
                s_Active = new SceneData { name = "Untitled", buildIndex = -1 };
                s_Loaded.Add(s_Active);
            }
            return s_Active;
        }

        internal static void addRoot(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            if (scene != null) scene.roots.Add(go);
        }

        internal static void removeRoot(GameObject go)
        {
            go.m_Scene?.roots.Remove(go);
            go.m_Scene = null;
        }

        internal static void moveRootToScene(GameObject root, SceneData scene)
        {
            if (root.m_Scene == null) return;
            root.m_Scene.roots.Remove(root);
            root.m_Scene = scene;
            scene.roots.Add(root);
        }

        internal static AsyncOperation queueSceneLoad(string name, int buildIndex, LoadSceneMode mode)
        {
            SceneEntry entry = null;
            foreach (SceneEntry e in s_Scenes.Values) if (e.name == name || (name == null && e.buildIndex == buildIndex)) entry = e;
            if (entry == null)
            {
                Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            s_EndOfFrame.Add(() => { loadScene(entry, mode); op.m_Done = true; });
            return op;
        }

        internal static AsyncOperation queueSceneUnload(string name)
        {
            AsyncOperation op = new AsyncOperation();
            s_EndOfFrame.Add(() =>
            {
                // Any loaded scene but DontDestroyOnLoad can be unloaded here, including the last
                // one, while Unity refuses to unload the only loaded scene and logs an error.
                SceneData s = s_Loaded.Find(d => d.name == name && d != dontDestroyScene);
                if (s != null) unloadScene(s);
                op.m_Done = true;
            });
            return op;
        }

        static void loadScene(SceneEntry entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in s_Loaded.ToArray()) if (s != dontDestroyScene) unloadScene(s);
            }
            SceneData scene = new SceneData { name = entry.name, buildIndex = entry.buildIndex };
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = scene;
            SceneData was = s_Building;
            s_Building = scene;
            s_Suspend++;
            try { entry.build(); }
            finally { s_Suspend--; s_Building = was; }
            foreach (GameObject root in scene.roots.ToArray()) awakenTree(root);
        }

        static void unloadScene(SceneData s)
        {
            foreach (GameObject root in s.roots.ToArray()) destroyNow(root);
            s.loaded = false;
            s_Loaded.Remove(s);
            if (s_Active == s) s_Active = s_Loaded.Find(d => d != dontDestroyScene);
            SceneManager.raiseUnloaded(new Scene(s));
        }

        #endregion

        #region object life

        internal static IEnumerable<GameObject> allLiveObjects()
        {
            foreach (GameObject root in allRoots())
            {
                foreach (GameObject go in subtree(root)) yield return go;
            }
        }

        static List<GameObject> subtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            void walk(GameObject g) { list.Add(g); foreach (Transform c in g.transform.m_Children.ToArray()) walk(c.gameObject); }
            walk(go);
            return list;
        }

        internal static void replaceTransform(GameObject go, Transform t)
        {
            Transform old = go.transform;
            old.copyPlacementTo(t);
            t.m_GameObject = go;
            t.m_Parent = old.m_Parent;
            t.m_Children = old.m_Children;
            foreach (Transform c in t.m_Children) c.m_Parent = t;
            if (t.m_Parent != null) t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
            go.m_Components[0] = t;
        }

        internal static void onComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (s_Suspend > 0 || !go.isLive || !go.activeInHierarchy) return;
            activateComponent(c);
        }

        /// <summary>Runs a change of active state or parent, then sends Awake/OnEnable/OnDisable.</summary>
        internal static void changeActive(GameObject go, Action change)
        {
            List<GameObject> tree = subtree(go);
            bool[] before = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInHierarchy;
            bool wasLive = go.isLive;
            change();
            if (s_Suspend > 0) return;
            bool live = go.isLive;
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].activeInHierarchy && live;
                bool was = before[i] && wasLive;
                if (now && !was) foreach (Component c in tree[i].m_Components.ToArray()) activateComponent(c);
                else if (was && !now) foreach (Component c in tree[i].m_Components.ToArray()) deactivateComponent(c);
            }
        }

        static void awakenTree(GameObject root)
        {
            if (!root.isLive) return;
            foreach (GameObject go in subtree(root))
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray()) activateComponent(c);
            }
        }

        static void activateComponent(Component c)
        {
            if (c.m_Destroyed || c.m_DestroyPending) return;
            Behaviour b = c as Behaviour;
            if (b != null && !b.m_Awoken)
            {
                b.m_Awoken = true;
                if (b is MonoBehaviour mb)
                {
                    s_Behaviours.Add(mb);
                    invoke(mb, "Awake");
                }
            }
            if (b == null || b.enabled) enableBehaviour(c);
        }

        internal static void enableBehaviour(Component c)
        {
            c.onEnableInternal();
            if (c is MonoBehaviour mb) invoke(mb, "OnEnable");
        }

        static void deactivateComponent(Component c)
        {
            if (c is Behaviour b && (!b.m_Awoken || !b.enabled)) { if (b is MonoBehaviour m) stopCoroutines(m); return; }
            disableBehaviour(c);
            if (c is MonoBehaviour mb) stopCoroutines(mb);
        }

        internal static void disableBehaviour(Component c)
        {
            c.onDisableInternal();
            if (c is MonoBehaviour mb) invoke(mb, "OnDisable");
        }

        static void destroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                bool live = go.isLive && go.activeInHierarchy;
                foreach (Transform child in go.transform.m_Children.ToArray()) destroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (live) deactivateComponent(c);
                    destroyComponent(c);
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                else removeRoot(go);
                go.m_Destroyed = true;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, while Unity refuses
                // to destroy a Transform and logs an error.
                if (c is Transform) { destroyNow(c.gameObject); return; }
                if (c.gameObject.isLive && c.gameObject.activeInHierarchy) deactivateComponent(c);
                destroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void destroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.m_Awoken) invoke(mb, "OnDestroy");
            if (c is MonoBehaviour m) { s_Behaviours.Remove(m); stopCoroutines(m); }
            c.m_Destroyed = true;
        }

        static void runEndOfFrame()
        {
            while (s_PendingDestroy.Count > 0 || s_EndOfFrame.Count > 0)
            {
                Object[] dead = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in dead) destroyNow(o);
                Action[] work = s_EndOfFrame.ToArray();
                s_EndOfFrame.Clear();
                foreach (Action a in work) a();
            }
        }

        internal static void onQuit() { quitRequested = true; }

        #endregion

        #region messages

        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo findMessage(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract) { found = m; break; }
                }
                if (found != null) break;
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        internal static void invoke(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = findMessage(b.GetType(), name);
            if (m == null) return;
            object ret;
            try
            {
                ret = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e) { logException(e.InnerException); return; }
            // Any message that returns an IEnumerator, Awake and Update included, runs as a
            // coroutine here, while Unity does so only for some messages, Start among them.
            if (ret is IEnumerator routine && b.gameObject.activeInHierarchy) startCoroutine(b, routine);
        }

        internal static void logException(Exception e)
        {
            exceptions.Add(e);
            Debug.LogError(e.ToString());
        }

        /// <summary>Live, awake, active and enabled behaviours, in the order they woke.</summary>
        static IEnumerable<MonoBehaviour> liveBehaviours()
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Destroyed && b.m_Started && b.enabled && b.gameObject.activeInHierarchy) yield return b;
            }
        }

        static void runStarts()
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Started || b.m_Destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                b.m_Started = true;
                invoke(b, "Start");
            }
        }

        #endregion

        #region coroutines

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            advance(co);
            return co;
        }

        internal static void stopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines) if (co.m_Owner == (object)owner) co.m_Done = true;
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static void advance(Coroutine co)
        {
            co.m_LastFrame = Time.frameCount;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { logException(e); co.m_Done = true; break; }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                if (y is WaitForSeconds w) co.m_ResumeAt = Time.time + w.m_Seconds;
                return;
            }
            s_Coroutines.Remove(co);
        }

        static void resumeCoroutines(bool fixedStep)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; s_Coroutines.Remove(co); continue; }
                object w = co.m_Wait;
                bool ready;
                if (fixedStep) ready = w is WaitForFixedUpdate;
                else if (w is WaitForFixedUpdate) ready = false;
                else if (co.m_LastFrame == Time.frameCount) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= co.m_ResumeAt - 1e-5f;
                else if (w is Coroutine other) ready = other.m_Done;
                else if (w is AsyncOperation op) ready = op.isDone;
                else ready = true;
                if (ready) advance(co);
            }
        }

        #endregion

        #region instantiate

        internal static Object clone(Object original, Transform parent, bool worldPositionStays, Vector3? position)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            s_Suspend++;
            GameObject copy;
            try
            {
                copy = cloneTree(source, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component) copyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
                copy.name = source.name + "(Clone)";
                if (parent != null)
                {
                    removeRoot(copy);
                    Vector3 world = source.transform.position;
                    copy.transform.m_Parent = parent;
                    parent.m_Children.Add(copy.transform);
                    if (worldPositionStays) copy.transform.position = world;
                }
                else addRoot(copy, sceneForNewObjects());
                if (position.HasValue) copy.transform.position = position.Value;
            }
            finally { s_Suspend--; }
            if (s_Suspend == 0 && copy.isLive && copy.activeInHierarchy) awakenTree(copy);
            return (Object)map[original];
        }

        static GameObject cloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            copyFields(source, copy, typeof(GameObject), map);
            map[source] = copy;
            if (source.transform is RectTransform) replaceTransform(copy, new RectTransform());
            map[source.transform] = copy.transform;
            for (int i = 1; i < source.m_Components.Count; i++)
            {
                Component c = source.m_Components[i];
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = copy;
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject cc = cloneTree(child.gameObject, map);
                cc.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(cc.transform);
            }
            return copy;
        }

        static readonly object s_Skip = new object();

        /// <summary>Copies what Unity serializes: public or [SerializeField] fields, not [NonSerialized].</summary>
        static void copyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = copyValue(f.GetValue(src), f.FieldType, map);
                    if (v != s_Skip) f.SetValue(dst, v);
                }
            }
        }

        static object copyValue(object v, Type declared, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (v is string || t.IsPrimitive || t.IsEnum || v is decimal) return v;
            // Delegate fields are copied here, with targets inside the cloned tree remapped to
            // their copies, while Unity's serializer skips delegates, so its clones do not carry
            // them over.
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate one in d.GetInvocationList())
                {
                    Delegate part = one;
                    if (one.Target != null && map.TryGetValue(one.Target, out object target)) part = Delegate.CreateDelegate(one.GetType(), target, one.Method);
                    result = Delegate.Combine(result, part);
                }
                return result;
            }
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = copyValue(a.GetValue(i), t.GetElementType(), map);
                    if (e != s_Skip) copy.SetValue(e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    object ce = copyValue(e, t.GetGenericArguments()[0], map);
                    list.Add(ce == s_Skip ? null : ce);
                }
                return list;
            }
            if (!t.IsSerializable) return s_Skip;
            if (t.IsValueType)
            {
                // v is a boxed copy: its references are remapped in place.
                copyFields(v, v, t, map);
                return v;
            }
            object obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = obj;
            copyFields(v, obj, t, map);
            return obj;
        }

        #endregion
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_LastFrame;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal Func<bool> m_Poll;
        public bool isDone { get { return m_Done || (m_Poll != null && (m_Done = m_Poll())); } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, while Unity reports values in between while a load is
        /// under way.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
