// Stands in for the engine's GameObject: components, activity, tags, lookups and messages,
// including the placeholder objects that stand for the game's missing prefabs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_destroying;
        internal bool m_dontDestroy;
        /// <summary>A loaded placeholder prefab (and its children): not in the scene, never updated.</summary>
        internal bool m_isAsset;
        /// <summary>Answers Find of any path and GetComponent of a concrete type while it holds nothing but its Transform.</summary>
        internal bool m_isPlaceholder;
        /// <summary>Resource path of a placeholder prefab root, handed to EngineHost.PrefabBuilder on Instantiate.</summary>
        internal string m_assetPath;
        string m_tag = "Untagged";

        /// <summary>
        /// A plain field with no range check here, whereas Unity's layer property accepts only
        /// layers 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_isAsset = Engine.MakingAsset;
            m_transform = (Transform)Engine.AddComponent(this, typeof(Transform));
            if (!m_isAsset)
                Engine.Objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        /// <summary>A placeholder prefab for a resource path (see Resources).</summary>
        internal static GameObject CreatePlaceholderAsset(string path)
        {
            bool saved = Engine.MakingAsset;
            Engine.MakingAsset = true;
            try
            {
                GameObject go = new GameObject(Resources.AssetName(path));
                go.m_isPlaceholder = true;
                go.m_assetPath = path;
                return go;
            }
            finally
            {
                Engine.MakingAsset = saved;
            }
        }

        /// <summary>A blank placeholder child made on demand by Transform.Find on a placeholder.</summary>
        internal GameObject CreatePlaceholderChild(string childName)
        {
            bool saved = Engine.MakingAsset;
            Engine.MakingAsset = m_isAsset;
            try
            {
                GameObject child = new GameObject(childName);
                child.m_isPlaceholder = true;
                child.transform.Link(transform, false);
                return child;
            }
            finally
            {
                Engine.MakingAsset = saved;
            }
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is taken as a tag and null becomes "Untagged"; Unity's setter throws for a
        /// tag not defined in the project. CompareTag likewise just compares strings.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }

        public bool CompareTag(string tag) { return m_tag == tag; }

        #region activity

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                return m_activeSelf && !m_destroying
                    && (m_transform == null || m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>The old property: reads activeInHierarchy, writes like SetActive.</summary>
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_activeSelf != value)
                Engine.ChangeActivity(this, () => m_activeSelf = value);
        }

        public void SetActiveRecursively(bool state)
        {
            Engine.ChangeActivity(this, () =>
            {
                foreach (GameObject go in Engine.Subtree(this))
                {
                    go.m_activeSelf = state;
                }
            });
        }

        #endregion

        #region components

        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }
        public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }

        /// <summary>Looks only; never adds.</summary>
        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            // Unity's GetComponent never adds anything. Here, a placeholder still holding only its
            // Transform gets a new component of any concrete requested type other than Transform.
            if (c == null && m_isPlaceholder && m_components.Count == 1
                && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Transform))
            {
                c = AddComponent(type);
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return Collect<T>(typeof(T), new List<GameObject> { this }, true);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] found = Collect<Component>(type, Engine.Subtree(this), includeInactive);
            return found.Length > 0 ? found[0] : null;
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return Collect<Component>(type, Engine.Subtree(this), includeInactive);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(typeof(T), Engine.Subtree(this), includeInactive); }

        static T[] Collect<T>(Type type, List<GameObject> objects, bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in objects)
            {
                if (!includeInactive && !go.activeInHierarchy && !go.m_isAsset)
                    continue;
                foreach (Component c in go.m_components)
                {
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                        list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        #endregion

        #region messages

        public void SendMessage(string methodName) { SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, false, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, true, options); }

        void SendMessage(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            Engine.Send(new List<GameObject> { this }, methodName, value, hasValue, options);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            Engine.Send(Engine.Subtree(this), methodName, parameter, true, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            Engine.Send(Engine.Subtree(this), methodName, null, false, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            Engine.Send(Engine.Subtree(this), methodName, parameter, true, options);
        }

        #endregion

        #region find

        /// <summary>An active live object by name, or by path "a/b" (a leading '/' anchors at a root); null when none.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.Objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy)
                    continue;
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i])
                {
                    t = t.m_parent;
                    i--;
                }
                if (i < 0 && (!rooted || t == null))
                    return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// A tag no object carries gives an empty array here (and null from FindWithTag), where
        /// Unity throws for a tag not defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Objects.FindAll(go => !go.m_destroyed && go.activeInHierarchy && go.m_tag == tag).ToArray();
        }

        #endregion
    }
}
