// Stands in for the engine's native object core: the registry of live scene objects, delivery of
// Awake/OnEnable/Start/OnDisable/OnDestroy, messages found by name through reflection,
// deferred Destroy and the cloning behind Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>Live scene objects (assets are not here), in creation order.</summary>
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();

        /// <summary>The GameObject a component under construction belongs to (read by Component's constructor).</summary>
        internal static GameObject NewOwner;
        /// <summary>True while the asset loader makes placeholder prefabs: they stay out of the scene.</summary>
        internal static bool MakingAsset;

        #region messages

        const BindingFlags DeclaredFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        /// <summary>
        /// The overloads of the most derived declaration named name, searching from the concrete type
        /// up to (not into) the engine's MonoBehaviour; private ones included.
        /// </summary>
        internal static MethodInfo[] FindMethods(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo[] found;
            if (s_methods.TryGetValue(key, out found))
                return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo[] here = Array.FindAll(t.GetMethods(DeclaredFlags), m => m.Name == name && !m.IsGenericMethodDefinition);
                if (here.Length > 0)
                {
                    found = here;
                    break;
                }
            }
            s_methods[key] = found;
            return found;
        }

        /// <summary>Picks the overload that takes the value (when one is given), else the one without parameters.</summary>
        internal static MethodInfo Pick(MethodInfo[] methods, bool hasValue, object value)
        {
            if (hasValue)
            {
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        return m;
                }
            }
            foreach (MethodInfo m in methods)
            {
                if (m.GetParameters().Length == 0)
                    return m;
            }
            return null;
        }

        /// <summary>Calls a game method; an exception it throws is logged and the frame goes on, as in the engine.</summary>
        internal static object Call(Object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        /// <summary>Delivers an engine message if the behaviour declares it; a returned IEnumerator runs as a coroutine.</summary>
        internal static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = Pick(FindMethods(mb.GetType(), name), false, null);
            if (m != null)
            {
                // Any message that returns an IEnumerator is started as a coroutine here, Awake,
                // Update and LateUpdate included. Unity accepts a coroutine for Start but reports
                // an error when Awake, Update or LateUpdate is written as one.
                IEnumerator routine = Call(mb, m, null) as IEnumerator;
                if (routine != null)
                    mb.StartCoroutine(routine);
            }
        }

        /// <summary>SendMessage/BroadcastMessage: every behaviour of the active targets.</summary>
        internal static void Send(List<GameObject> targets, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
            {
                if (go.m_destroyed || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_destroyed)
                        continue;
                    MethodInfo[] methods = FindMethods(mb.GetType(), name);
                    if (methods.Length == 0)
                        continue;
                    received = true;
                    MethodInfo m = Pick(methods, hasValue, value);
                    if (m == null)
                    {
                        Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": its parameters do not fit the message");
                        continue;
                    }
                    IEnumerator routine = Call(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null) as IEnumerator;
                    if (routine != null)
                        mb.StartCoroutine(routine);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        /// <summary>Runs a frame message (Update, LateUpdate, ...) on every started, enabled behaviour of an active object.</summary>
        internal static void Broadcast(string name)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (!mb.m_destroyed && mb.m_started && mb.enabled && mb.gameObject.activeInHierarchy)
                    Message(mb, name);
            }
        }

        /// <summary>Start, once, for every woken behaviour that is enabled on an active object.</summary>
        internal static void RunPendingStarts()
        {
            foreach (MonoBehaviour mb in PendingStart.ToArray())
            {
                if (mb.m_destroyed)
                {
                    PendingStart.Remove(mb);
                }
                else if (mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    PendingStart.Remove(mb);
                    mb.m_started = true;
                    Message(mb, "Start");
                }
            }
        }

        #endregion

        #region activation

        /// <summary>Awake (once) then OnEnable (when enabled) for a behaviour of an active object.</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (mb.m_destroyed || !go.activeInHierarchy)
                return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                PendingStart.Add(mb);
                Message(mb, "Awake");
            }
            if (mb.enabled && !mb.m_enableSent && !mb.m_destroyed && go.activeInHierarchy)
            {
                mb.m_enableSent = true;
                Message(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.m_enableSent)
            {
                mb.m_enableSent = false;
                Message(mb, "OnDisable");
            }
        }

        /// <summary>
        /// Runs change (which may alter activeSelf flags or parents within root's subtree) and then
        /// delivers Awake/OnEnable/OnDisable to every object whose activeInHierarchy changed.
        /// Deactivation also stops the coroutines, as in the engine.
        /// </summary>
        internal static void ChangeActivity(GameObject root, Action change)
        {
            if (root.m_isAsset)
            {
                change();
                return;
            }
            List<GameObject> tree = Subtree(root);
            bool[] before = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++)
            {
                before[i] = tree[i].activeInHierarchy;
            }
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i];
                bool now = go.activeInHierarchy;
                if (now == before[i])
                    continue;
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null)
                        continue;
                    if (now)
                    {
                        Wake(mb);
                    }
                    else
                    {
                        Scheduler.StopAll(mb);
                        Disable(mb);
                    }
                }
            }
        }

        /// <summary>go and all its descendants, parents before children.</summary>
        internal static List<GameObject> Subtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            list.Add(go);
            for (int i = 0; i < list.Count; i++)
            {
                foreach (Transform child in list[i].transform.m_children)
                {
                    list.Add(child.gameObject);
                }
            }
            return list;
        }

        #endregion

        #region components

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform) && go.m_transform != null)
                return go.m_transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (required != null && go.FindComponent(required) == null)
                        AddComponent(go, required);
                }
            }
            GameObject saved = NewOwner;
            NewOwner = go;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            finally
            {
                NewOwner = saved;
            }
            c.m_gameObject = go;
            go.m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !go.m_isAsset)
            {
                Behaviours.Add(mb);
                Wake(mb);
            }
            return c;
        }

        #endregion

        #region destroy

        internal static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null))
                s_pendingDestroy.Add(obj);
        }

        /// <summary>End of frame: the Destroy calls made so far (those made meanwhile wait for the next frame).</summary>
        internal static void ProcessDestroys()
        {
            Object[] due = s_pendingDestroy.ToArray();
            s_pendingDestroy.Clear();
            foreach (Object obj in due)
            {
                DestroyNow(obj);
            }
            Sweep();
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed)
                return;
            if (obj is GameObject)
            {
                DestroyGameObject((GameObject)obj);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component)
            {
                DestroyComponent((Component)obj);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        /// <summary>OnDisable over the whole subtree, then OnDestroy, then gone.</summary>
        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed)
                return;
            ChangeActivity(go, () => go.m_destroying = true);
            List<GameObject> tree = Subtree(go);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.m_awoken && !mb.m_destroyed)
                        Message(mb, "OnDestroy");
                }
            }
            Transform parent = go.transform.m_parent;
            if (parent != null)
            {
                parent.m_children.Remove(go.transform);
                go.transform.m_parent = null;
            }
            foreach (GameObject g in tree)
            {
                g.m_destroyed = true;
                foreach (Component c in g.m_components)
                {
                    c.m_destroyed = true;
                    if (c is MonoBehaviour)
                        Scheduler.CancelAll((MonoBehaviour)c);
                }
            }
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Scheduler.StopAll(mb);
                Disable(mb);
                if (mb.m_awoken)
                    Message(mb, "OnDestroy");
                Scheduler.CancelAll(mb);
            }
            c.m_destroyed = true;
            c.gameObject.m_components.Remove(c);
        }

        /// <summary>Drops destroyed entries from the registries.</summary>
        internal static void Sweep()
        {
            Objects.RemoveAll(g => g.m_destroyed);
            Behaviours.RemoveAll(b => b.m_destroyed);
            PendingStart.RemoveAll(b => b.m_destroyed);
        }

        /// <summary>Scene change: every root not kept by DontDestroyOnLoad goes at once.</summary>
        internal static void DestroyScene(bool everything)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.m_parent == null && (everything || !go.m_dontDestroy))
                    DestroyGameObject(go);
            }
            Sweep();
        }

        internal static void Clear()
        {
            DestroyScene(true);
            s_pendingDestroy.Clear();
            Objects.Clear();
            Behaviours.Clear();
            PendingStart.Clear();
        }

        #endregion

        #region find

        internal static List<Object> FindAll(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject go in Objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    list.Add(go);
                foreach (Component c in go.m_components)
                {
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                        list.Add(c);
                }
            }
            return list;
        }

        #endregion

        #region clone

        /// <summary>
        /// Instantiate: a GameObject (every original the game passes is one) is copied with its
        /// children and components (fields copied shallowly; references into the copied tree point at
        /// the copies), then woken as one. A placeholder prefab's copy is handed to EngineHost.PrefabBuilder.
        /// </summary>
        internal static GameObject Clone(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            // An original that is not a GameObject, such as a component, fails this cast with
            // InvalidCastException. Unity instead copies that component's whole GameObject and
            // returns the matching component of the copy.
            GameObject source = (GameObject)original;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (Object copy in map.Values)
            {
                RemapFields(copy, map);
            }
            foreach (GameObject go in Subtree(root))
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_components.ToArray())
                {
                    if (c is MonoBehaviour)
                        Wake((MonoBehaviour)c);
                }
            }
            if (source.m_assetPath != null && EngineHost.PrefabBuilder != null)
            {
                try
                {
                    EngineHost.PrefabBuilder(source.m_assetPath, root);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return root;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.m_activeSelf = source.m_activeSelf;
            go.m_isPlaceholder = source.m_isPlaceholder;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyLocal(source.transform);
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed)
                    continue;
                Component copy = (Component)c.ShallowCopy();
                copy.m_gameObject = go;
                MonoBehaviour mb = copy as MonoBehaviour;
                if (mb != null)
                {
                    mb.m_awoken = false;
                    mb.m_started = false;
                    mb.m_enableSent = false;
                    Behaviours.Add(mb);
                }
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.m_parent = go.transform;
                go.transform.m_children.Add(childCopy.transform);
            }
            return go;
        }

        static void RemapFields(Object copy, Dictionary<Object, Object> map)
        {
            if (copy is GameObject || copy is Transform)
                return;
            for (Type t = copy.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(DeclaredFlags))
                {
                    object value = f.GetValue(copy);
                    Object mapped;
                    // Only fields holding an Object or an Object[] are redirected to the copies.
                    // References kept inside a List<T> or inside a nested serializable class still
                    // point into the source tree. Unity redirects those as well.
                    if (value is Object && map.TryGetValue((Object)value, out mapped))
                    {
                        f.SetValue(copy, mapped);
                    }
                    else if (value is Object[] && f.FieldType.IsArray)
                    {
                        Object[] array = (Object[])value;
                        if (Array.Exists(array, o => o != null && map.ContainsKey(o)))
                        {
                            Object[] remapped = (Object[])array.Clone();
                            for (int i = 0; i < remapped.Length; i++)
                            {
                                if (!ReferenceEquals(remapped[i], null) && map.TryGetValue(remapped[i], out mapped))
                                    remapped[i] = mapped;
                            }
                            f.SetValue(copy, remapped);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
