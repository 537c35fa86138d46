// A plain stand-in for the engine (Unity): its objects, components and serialization, with only
// the members that the project calls and what a host needs to drive them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static readonly List<Object> live = new List<Object>();
        private bool destroyed;

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object obj in live)
            {
                if (obj is T)
                {
                    found.Add((T)obj);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Host side: destroys at once; a component gets OnDisable, then OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            MonoBehaviour behaviour = obj as MonoBehaviour;
            if (behaviour != null)
            {
                behaviour.SendMessage("OnDisable");
                behaviour.SendMessage("OnDestroy");
            }
            live.Remove(obj);
            obj.destroyed = true;
        }

        /// <summary>
        /// As in the engine, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = (object)a != null && !a.destroyed;
            bool bAlive = (object)b != null && !b.destroyed;
            return aAlive || bAlive ? ReferenceEquals(a, b) : true;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        protected static void AddLive(Object obj)
        {
            live.Add(obj);
        }
    }

    public class MonoBehaviour : Object
    {
        /// <summary>
        /// Host side, as the engine loads a component from a scene: deserialize sets its inspector
        /// values, then it is live and its Awake runs.
        /// </summary>
        public static T Create<T>(Action<T> deserialize = null) where T : MonoBehaviour, new()
        {
            T behaviour = new T();
            if (deserialize != null)
            {
                deserialize(behaviour);
            }
            AddLive(behaviour);
            behaviour.SendMessage("Awake");
            return behaviour;
        }

        /// <summary>
        /// Calls the named method, public or not, when the component has one (Start, Update, ...).
        /// </summary>
        public void SendMessage(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null)
            {
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Host side: writes a serialized field by name, as the engine's deserialiser does when it
    /// loads a scene or an asset. As in the engine, a field whose class (or array element class) is
    /// not marked [Serializable] is not deserialized and keeps its value.
    /// </summary>
    public static class Serialization
    {
        public static void Set(object target, string field, object value)
        {
            FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Type type = info.FieldType.IsArray ? info.FieldType.GetElementType() : info.FieldType;
            if (type.IsClass && type != typeof(string) && !typeof(Object).IsAssignableFrom(type)
                && !type.IsDefined(typeof(SerializableAttribute), false))
            {
                return;
            }
            info.SetValue(target, value);
        }
    }
}
