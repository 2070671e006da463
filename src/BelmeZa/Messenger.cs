/*
 * Keeps one multicast delegate per enum value in a static dictionary. The typed AddListener and
 * RemoveListener overloads all pass through Add and Remove, which combine handlers into that
 * delegate or strip them from it. The Broadcast overloads pack their arguments into an object
 * array for Invoke.
 */
using System;
using System.Collections.Generic;

namespace BelmeZa
{
    /// <summary>
    /// Application-wide events keyed by an enum value. Broadcast calls the listeners added for
    /// that value with the same argument types, in the order they were added.
    /// </summary>
    public static class Messenger
    {
        private static readonly Dictionary<Enum, Delegate> s_Listeners = new Dictionary<Enum, Delegate>();

        private static void Add(Enum aEventType, Delegate aHandler)
        {
            Delegate xCurrent;
            // A missing key leaves xCurrent null, and Combine(null, h) returns h, so the first
            // handler is stored alone. Combine throws ArgumentException if h's delegate type
            // differs from the stored one, so each key keeps one signature.
            s_Listeners.TryGetValue(aEventType, out xCurrent);
            s_Listeners[aEventType] = Delegate.Combine(xCurrent, aHandler);
        }

        private static void Remove(Enum aEventType, Delegate aHandler)
        {
            Delegate xCurrent;
            if (s_Listeners.TryGetValue(aEventType, out xCurrent))
            {
                // Remove takes out only the last matching occurrence, so a handler added twice
                // needs two removals; it returns null once nothing is left.
                xCurrent = Delegate.Remove(xCurrent, aHandler);
                if (xCurrent == null)
                {
                    // Dropping the key, rather than storing null, keeps Invoke from calling
                    // DynamicInvoke on a null delegate.
                    s_Listeners.Remove(aEventType);
                }
                else
                {
                    s_Listeners[aEventType] = xCurrent;
                }
            }
        }

        /// <summary>
        /// Listeners added with other argument types than the broadcast's are called through
        /// DynamicInvoke, which throws if the arguments do not fit them.
        /// </summary>
        private static void Invoke(Enum aEventType, params object[] aArgs)
        {
            Delegate xListeners;
            if (s_Listeners.TryGetValue(aEventType, out xListeners))
            {
                // An exception from a listener arrives wrapped in TargetInvocationException and
                // skips the listeners after it.
                xListeners.DynamicInvoke(aArgs);
            }
        }

        public static void AddListener(Enum aEventType, Action aHandler)
        {
            Add(aEventType, aHandler);
        }

        public static void AddListener<T>(Enum aEventType, Action<T> aHandler)
        {
            Add(aEventType, aHandler);
        }

        public static void AddListener<T, U>(Enum aEventType, Action<T, U> aHandler)
        {
            Add(aEventType, aHandler);
        }

        public static void RemoveListener(Enum aEventType, Action aHandler)
        {
            Remove(aEventType, aHandler);
        }

        public static void RemoveListener<T>(Enum aEventType, Action<T> aHandler)
        {
            Remove(aEventType, aHandler);
        }

        public static void RemoveListener<T, U>(Enum aEventType, Action<T, U> aHandler)
        {
            Remove(aEventType, aHandler);
        }

        public static void Broadcast(Enum aEventType)
        {
            Invoke(aEventType);
        }

        public static void Broadcast<T>(Enum aEventType, T aArg1)
        {
            Invoke(aEventType, aArg1);
        }

        public static void Broadcast<T, U>(Enum aEventType, T aArg1, U aArg2)
        {
            Invoke(aEventType, aArg1, aArg2);
        }
    }
}
