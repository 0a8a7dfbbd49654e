// Stand-in for the Unity engine's player loop: the host's handle on the engine. It keeps the live objects,
// runs a frame (Start, Update, Invoke timers, coroutines, tweens, LateUpdate, destroys, scene loads),
// loads the scenes whose builders the host registered, fills the serialized references of built objects
// as a scene's links would, and clones objects for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private const int FillDepth = 3;
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeTimer> _invokes = new List<InvokeTimer>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<string> _sceneNames = new List<string>();
        private static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly List<Func<bool>> _updaters = new List<Func<bool>>();
        private static List<Component> _deferred;
        private static string _pendingScene;
        private static AsyncOperation _pendingOperation;
        private static bool _inFrame;

        /// <summary>Exceptions thrown by the game's callbacks (Awake, Start, Update, coroutines ...), logged and kept as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static string ActiveScene { get; private set; } = "";

        public static int FrameCount { get; private set; }

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build)
        {
            _sceneBuilders[name] = build;
            if (!_sceneNames.Contains(name))
            {
                _sceneNames.Add(name);
            }
        }

        /// <summary>Runs one frame of deltaTime seconds of stand-in time.</summary>
        public static void Frame(float deltaTime = 0.1f)
        {
            _inFrame = true;
            FrameCount++;
            Time.deltaTime = deltaTime;
            Time._time += deltaTime;
            WWW.WaitForPending();
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour._started && behaviour._awoken && behaviour.isActiveAndEnabled && !behaviour._destroyed)
                {
                    behaviour._started = true;
                    Call(behaviour, "Start", null);
                }
            }
            CallStarted("Update");
            RunInvokes();
            RunCoroutines();
            foreach (Func<bool> updater in _updaters.ToArray())
            {
                if (!Guard(updater))
                {
                    _updaters.Remove(updater);
                }
            }
            CallStarted("LateUpdate");
            foreach (Object obj in _pendingDestroy.ToArray())
            {
                DestroyNow(obj);
            }
            _pendingDestroy.Clear();
            Input.EndFrame();
            _inFrame = false;
            if (_pendingScene != null)
            {
                string scene = _pendingScene;
                _pendingScene = null;
                LoadScene(scene);
                _pendingOperation?.Complete();
                _pendingOperation = null;
            }
        }

        /// <summary>Runs frames of step seconds until seconds of stand-in time have passed.</summary>
        public static void Run(float seconds, float step = 0.1f)
        {
            for (float passed = 0f; passed < seconds - 1e-4f; passed += step)
            {
                Frame(step);
            }
        }

        /// <summary>Loads a scene at once: destroys what is not kept, builds the new one and wakes it.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in LiveObjects().Where(go => go.transform.parent == null && !go._keepOnLoad).ToArray())
            {
                DestroyNow(go);
            }
            bool first = ActiveScene == "";
            ActiveScene = name;
            Action build;
            if (!_sceneBuilders.TryGetValue(name, out build))
            {
                Debug.LogWarning("Scene '" + name + "' has no builder: it is empty");
            }
            else
            {
                Build(build);
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !first && b.isActiveAndEnabled))
            {
                Call(behaviour, "OnLevelWasLoaded", SceneIndex(name));
            }
        }

        /// <summary>Runs a builder as a scene load does: Awake waits until every object is built and linked.</summary>
        public static void Build(Action build)
        {
            bool outer = _deferred == null;
            List<Component> deferred = _deferred ?? new List<Component>();
            _deferred = deferred;
            HashSet<GameObject> before = new HashSet<GameObject>(_objects);
            try
            {
                build();
                Fill(_objects.Where(go => !before.Contains(go)).ToList());
            }
            finally
            {
                if (outer)
                {
                    _deferred = null;
                }
            }
            if (outer)
            {
                foreach (Component component in deferred.Where(c => !c._destroyed && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset))
                {
                    Wake(component);
                }
            }
        }

        /// <summary>Creates a prefab: an asset that is not in the scene (no Awake, Start or Update) and that Instantiate copies.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            GameObject prefab = new GameObject(name);
            prefab._isAsset = true;
            foreach (Type type in components)
            {
                prefab.AddComponent(type);
            }
            return prefab;
        }

        /// <summary>Sends OnApplicationPause to every active behaviour, as the device does when the app is paused or resumed.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.isActiveAndEnabled))
            {
                Call(behaviour, "OnApplicationPause", paused);
            }
        }

        /// <summary>Forgets every object, coroutine and timer, as a new start of the player does.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects)
            {
                go._destroyed = true;
                foreach (Component component in go._components)
                {
                    component._destroyed = true;
                }
            }
            _objects.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _pendingDestroy.Clear();
            _updaters.Clear();
            _pendingScene = null;
            _pendingOperation = null;
            Exceptions.Clear();
            ActiveScene = "";
            QuitRequested = false;
        }

        internal static int SceneIndex(string name)
        {
            return _sceneNames.IndexOf(name);
        }

        internal static string SceneName(int index)
        {
            return index >= 0 && index < _sceneNames.Count ? _sceneNames[index] : "";
        }

        internal static AsyncOperation RequestScene(string name, bool async)
        {
            AsyncOperation operation = new AsyncOperation();
            // Outside a frame, a non-async request loads the scene before this returns, and every
            // other request loads at the end of a frame; in Unity, SceneManager.LoadScene finishes
            // only in the next frame, and LoadSceneAsync may take several frames.
            if (!_inFrame && !async)
            {
                LoadScene(name);
                operation.Complete();
                return operation;
            }
            _pendingScene = name;
            _pendingOperation = operation;
            return operation;
        }

        internal static void AddUpdater(Func<bool> updater)
        {
            _updaters.Add(updater);
        }

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return _objects.Where(go => !go._destroyed && !go.IsAsset).ToArray();
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return LiveObjects().SelectMany(go => go._components.OfType<MonoBehaviour>().ToArray()).ToArray();
        }

        private static void CallStarted(string method)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour._started && behaviour.isActiveAndEnabled && !behaviour._destroyed)
                {
                    Call(behaviour, method, null);
                }
            }
        }

        #region Components and activation

        internal static Component AddComponent(GameObject go, Type type)
        {
            // This stub adds only the first type that each RequireComponent names; Unity also adds
            // the second and third types the attribute can carry.
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (go.GetComponent(require.m_Type0) == null)
                {
                    AddComponent(go, require.m_Type0);
                }
            }
            Component component = CreateComponent(go, type);
            if (go.IsAsset)
            {
                return component;
            }
            if (_deferred != null)
            {
                _deferred.Add(component);
            }
            else if (go.activeInHierarchy)
            {
                Wake(component);
            }
            return component;
        }

        private static Component CreateComponent(GameObject go, Type type)
        {
            // Unity makes a component without calling a constructor that takes arguments.
            Component component = (Component)(type.GetConstructor(InstanceMembers, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
            component._gameObject = go;
            go._components.Add(component);
            return component;
        }

        private static void Wake(Component component)
        {
            if (!component._awoken)
            {
                component._awoken = true;
                Call(component, "Awake", null);
            }
            if (component is Behaviour behaviour && behaviour._enabled && !component._destroyed && component.gameObject.activeInHierarchy)
            {
                Call(component, "OnEnable", null);
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go._activeSelf == value)
            {
                return;
            }
            bool wasActive = go.activeInHierarchy;
            List<GameObject> affected = wasActive ? ActiveTree(go) : null;
            go._activeSelf = value;
            if (go.IsAsset || wasActive == go.activeInHierarchy || (_deferred != null && !wasActive))
            {
                return;
            }
            if (value)
            {
                foreach (GameObject child in ActiveTree(go))
                {
                    foreach (Component component in child._components.ToArray())
                    {
                        Wake(component);
                    }
                }
                return;
            }
            foreach (GameObject child in affected)
            {
                foreach (Component component in child._components.ToArray())
                {
                    Sleep(component);
                }
            }
        }

        private static void Sleep(Component component)
        {
            if (component is Behaviour behaviour && behaviour._enabled && component._awoken)
            {
                Call(component, "OnDisable", null);
            }
            if (component is MonoBehaviour mono)
            {
                StopCoroutines(mono, c => true);
            }
        }

        private static List<GameObject> ActiveTree(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            if (go._activeSelf)
            {
                tree.Add(go);
                foreach (Transform child in go.transform._children.ToArray())
                {
                    tree.AddRange(ActiveTree(child.gameObject));
                }
            }
            return tree;
        }

        internal static void SetEnabled(Behaviour behaviour, bool value)
        {
            if (behaviour._enabled == value)
            {
                return;
            }
            behaviour._enabled = value;
            if (behaviour._awoken && behaviour.gameObject.activeInHierarchy)
            {
                Call(behaviour, value ? "OnEnable" : "OnDisable", null);
            }
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (!obj)
            {
                return;
            }
            // A prefab asset is destroyed here just as a scene object is; Unity refuses to destroy
            // an asset unless the call allows destroying assets.
            if (immediate)
            {
                DestroyNow(obj);
            }
            else if (!_pendingDestroy.Contains(obj))
            {
                _pendingDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            // In this stub, destroying a Transform destroys its whole GameObject, while Unity
            // refuses to destroy a Transform and logs an error.
            if (obj is Transform transform)
            {
                obj = transform.gameObject;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform._children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                bool active = go.activeInHierarchy;
                foreach (Component component in go._components.ToArray())
                {
                    DestroyComponent(component, active);
                }
                go.transform.SetParent(null, false);
                go._destroyed = true;
                _objects.Remove(go);
                return;
            }
            if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject._components.Remove(c);
                return;
            }
            obj._destroyed = true;
        }

        private static void DestroyComponent(Component component, bool active)
        {
            if (active && !component.gameObject.IsAsset)
            {
                Sleep(component);
            }
            if (component._awoken)
            {
                Call(component, "OnDestroy", null);
            }
            if (component is MonoBehaviour mono)
            {
                StopCoroutines(mono, c => true);
                CancelInvoke(mono, null);
            }
            component._destroyed = true;
        }

        #endregion

        #region Messages

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            MethodInfo found;
            if (_methods.TryGetValue((type, name, parameters), out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(InstanceMembers | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            }
            _methods[(type, name, parameters)] = found;
            return found;
        }

        /// <summary>Calls a message method (Awake, Update, OnMouseDown ...) when the component has one; a coroutine method is started.</summary>
        internal static bool Call(Component component, string name, object argument)
        {
            MethodInfo method = argument == null
                ? FindMethod(component.GetType(), name, 0) ?? FindMethod(component.GetType(), name, 1)
                : FindMethod(component.GetType(), name, 1) ?? FindMethod(component.GetType(), name, 0);
            if (method == null)
            {
                return false;
            }
            object[] arguments = method.GetParameters().Length == 0 ? null : new[] { argument };
            object result = null;
            try
            {
                result = method.Invoke(component, arguments);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
            if (result is IEnumerator routine && component is MonoBehaviour mono)
            {
                StartCoroutine(mono, routine, name);
            }
            return true;
        }

        private static bool Guard(Func<bool> action)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
        }

        private static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine coroutine in _coroutines.Where(c => c._owner == (object)owner && match(c)).ToArray())
            {
                coroutine._done = true;
                _coroutines.Remove(coroutine);
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine._done || !coroutine._owner)
                {
                    _coroutines.Remove(coroutine);
                }
                else if (coroutine._frame < FrameCount && Ready(coroutine._wait, coroutine._waitUntil))
                {
                    Step(coroutine);
                }
            }
        }

        private static bool Ready(object wait, double waitUntil)
        {
            switch (wait)
            {
                case WaitForSeconds _:
                    return Time._time >= waitUntil - 1e-4;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine other:
                    return other._done;
                default:
                    return true;
            }
        }

        private static void Step(Coroutine coroutine)
        {
            while (!coroutine._done)
            {
                IEnumerator top = coroutine._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    moved = false;
                    coroutine._stack.Clear();
                }
                if (!moved)
                {
                    if (coroutine._stack.Count > 0)
                    {
                        coroutine._stack.Pop();
                    }
                    if (coroutine._stack.Count == 0)
                    {
                        coroutine._done = true;
                        _coroutines.Remove(coroutine);
                    }
                    continue;
                }
                if (top.Current is IEnumerator nested && !(nested is CustomYieldInstruction))
                {
                    coroutine._stack.Push(nested);
                    continue;
                }
                coroutine._wait = top.Current;
                coroutine._waitUntil = top.Current is WaitForSeconds wait ? Time._time + wait._seconds : 0;
                coroutine._frame = FrameCount;
                return;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            _invokes.Add(new InvokeTimer { Owner = owner, Method = methodName, At = Time._time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            _invokes.RemoveAll(i => i.Owner == (object)owner && (methodName == null || i.Method == methodName));
        }

        private static void RunInvokes()
        {
            foreach (InvokeTimer timer in _invokes.Where(i => i.At <= Time._time + 1e-4).ToArray())
            {
                _invokes.Remove(timer);
                if (timer.Owner)
                {
                    Call(timer.Owner, timer.Method, null);
                }
            }
        }

        private class InvokeTimer
        {
            public MonoBehaviour Owner;
            public string Method;
            public double At;
        }

        #endregion

        #region Serialized references and Instantiate

        private static bool IsEngineBase(Type type)
        {
            return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(Transform);
        }

        private static IEnumerable<FieldInfo> Fields(Type type, bool serializedOnly)
        {
            for (Type t = type; t != null && !IsEngineBase(t) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(InstanceMembers | BindingFlags.DeclaredOnly))
                {
                    bool stateOfStandIn = t.Assembly == typeof(Engine).Assembly;
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsDefined(typeof(NonSerializedAttribute), false) && !field.IsInitOnly;
                    if (serialized || (!serializedOnly && stateOfStandIn && !field.IsInitOnly && !typeof(Delegate).IsAssignableFrom(field.FieldType)))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static void Fill(List<GameObject> built)
        {
            List<Component> explicitComponents = built.SelectMany(go => go._components).ToList();
            foreach (Component component in explicitComponents.Where(c => !(c is Transform)))
            {
                FillFields(component, component.gameObject, explicitComponents, 0);
            }
        }

        private static void FillFields(object target, GameObject owner, List<Component> explicitComponents, int depth)
        {
            foreach (FieldInfo field in Fields(target.GetType(), true))
            {
                if (field.GetValue(target) != null)
                {
                    continue;
                }
                object value = Blank(field.FieldType, field.Name, owner, explicitComponents, depth);
                if (value != null)
                {
                    field.SetValue(target, value);
                }
            }
        }

        private static object Blank(Type type, string name, GameObject owner, List<Component> explicitComponents, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type == typeof(AnimationCurve))
            {
                return AnimationCurve.Linear(0f, 0f, 1f, 1f);
            }
            if (depth >= FillDepth || type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A scene object links to the scene's one object of that type; a prefab's links are set by its builder.
                Component[] linked = explicitComponents.Concat(LiveObjects().Where(go => go._keepOnLoad).SelectMany(go => go._components))
                    .Where(c => c.GetType() == type && !c._destroyed && !c.gameObject.IsAsset).Distinct().ToArray();
                if (type.Assembly != typeof(Engine).Assembly && linked.Length == 1 && !owner.IsAsset)
                {
                    return linked[0];
                }
                // A null reference with no single match gets a new child object carrying the type
                // here; Unity's loader creates no objects and leaves a reference the scene does
                // not set as null.
                GameObject blank = new GameObject(name);
                blank.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject))
                {
                    return blank;
                }
                Component component = type == typeof(Transform) ? blank.transform : AddComponent(blank, type);
                FillFields(component, blank, explicitComponents, depth + 1);
                return component;
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object value = Activator.CreateInstance(type);
                FillFields(value, owner, explicitComponents, depth + 1);
                return value;
            }
            return null;
        }

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Any other kind of Object, such as a material or a texture, gives null here,
                // whereas Unity's Instantiate copies any Object.
                return original is ScriptableObject ? (Object)CloneFields(original, ScriptableObject.CreateInstance(original.GetType()), null) : null;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, parent, map, source.name + "(Clone)");
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
            {
                CloneFields(pair.Key, pair.Value, map);
            }
            if (copy.activeInHierarchy && _deferred == null)
            {
                foreach (GameObject go in ActiveTree(copy))
                {
                    foreach (Component component in go._components.ToArray())
                    {
                        Wake(component);
                    }
                }
            }
            else if (_deferred != null)
            {
                _deferred.AddRange(map.Values.OfType<Component>());
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, string name)
        {
            GameObject copy = new GameObject(name);
            copy._activeSelf = source._activeSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.transform.SetParent(parent, false);
            // The clone takes the source's local position, rotation and scale, so copying a nested
            // object with no parent places it elsewhere in the world here; Unity gives the clone
            // the original's world position and rotation.
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source._components.Where(c => !(c is Transform)))
            {
                Component clone = CreateComponent(copy, component.GetType());
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)clone)._enabled = behaviour._enabled;
                }
                map[component] = clone;
            }
            foreach (Transform child in source.transform._children)
            {
                CloneTree(child.gameObject, copy.transform, map, child.name);
            }
            return copy;
        }

        private static Object CloneFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in Fields(source.GetType(), false))
            {
                field.SetValue(target, Remap(field.GetValue(source), map));
            }
            return target;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object obj && map != null && map.TryGetValue(obj, out mapped))
            {
                return mapped;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Any other reference, such as an instance of a [Serializable] class, stays shared
            // with the original here; Unity's Instantiate gives the clone its own copy of such
            // values.
            return value;
        }

        #endregion
    }
}
