// Stands in for the engine's UnityEngine.Object: identity, the "destroyed equals null" rule,
// Instantiate, Destroy, DontDestroyOnLoad and FindObject(s)OfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;

        internal int m_instanceId;
        internal bool m_destroyed;
        string m_name = string.Empty;

        public Object() { m_instanceId = ++s_nextId; }

        public string name { get { return GetName(); } set { SetName(value); } }

        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value ?? string.Empty; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>EngineHost.Reset: instance ids start again, so a run after a reset repeats exactly.</summary>
        internal static void ResetIds() { s_nextId = 0; }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_instanceId = ++s_nextId;
            copy.m_destroyed = false;
            return copy;
        }

        #region null rule

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_destroyed); }
        public override int GetHashCode() { return m_instanceId; }

        #endregion

        #region Instantiate

        public static Object Instantiate(Object original) { return Engine.Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)(Object)Engine.Clone(original); }

        #endregion

        #region Destroy

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
                go = ((Component)target).gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects (" + go.name + ")");
            // For a child object the flag is still set after the warning, so it is kept across
            // loads here; Unity only logs that warning and does not keep such an object.
            go.m_dontDestroy = true;
        }

        #endregion

        #region Find

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = Engine.FindAll(type);
            return found.Count > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        /// <summary>Returns a real array of the asked element type, so the result casts to T[].</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.FindAll(type);
            Object[] result = typeof(Object).IsAssignableFrom(type)
                ? (Object[])Array.CreateInstance(type, found.Count)
                : new Object[found.Count];
            found.CopyTo(result);
            return result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        #endregion
    }
}
