/*
 * Scans MonoBehaviours by reflection, passing each field that carries SerializableOptions to
 * Check, which may fill the field and then reports nulls. Find walks every behaviour's class chain
 * and hands one shared NullFinderResult to each Check call. Check first tries injection, then runs
 * the null checks on the value it ended with. Report is the only place that logs and counts
 * missing values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BelmeZa.Extension.Dotnet;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BelmeZa
{
    /// <summary>
    /// Counters shared by every Check call in one Find run: m_NullFound counts reported nulls and
    /// m_InjectDone counts fields that were filled.
    /// </summary>
    public class NullFinderResult
    {
        public NullFinderResult()
        {
        
        }
        public int m_NullFound;
        public int m_InjectDone;
    }

    /// <summary>
    /// Check tries the three AutoInject sources in this order: the GameObject, then its children,
    /// then the scene.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class SerializableOptions: Attribute
    {
        public bool RequireNotNull { get; set; }
        
        public bool AutoInjectFromScene { get; set; }
        public bool AutoInjectFromGameObject { get; set; }
        public bool AutoInjectFromChildren { get; set; }
    
        /// <summary>
        /// With FindAll the field type must be an array; matches are searched by its element type
        /// and all of them are assigned.
        /// </summary>
        public bool FindAll { get; set; }
        /// <summary>
        /// Each element of an enumerable value is checked, and a null one is reported with its
        /// index.
        /// </summary>
        public bool ContentsNotNull { get; set; }

        public SerializableOptions()
        {

        }
    }

    /// <summary>
    /// Goes through the fields marked with SerializableOptions of the behaviours given. An empty
    /// field (null, or an empty array) is filled from the first place its options name that has
    /// one of its type: the behaviour's object, its children, the scene; with FindAll, an array
    /// field gets all of them. A field that must not be null and stays null, and each null element
    /// of a field whose contents must not be null, is logged and counted.
    /// </summary>
    public static class NullFinder
    {
        public static NullFinderResult Find(IEnumerable<MonoBehaviour> aBehaviours)
        {
            NullFinderResult xResult = new NullFinderResult();
            foreach (MonoBehaviour xBehaviour in aBehaviours)
            {
                // Climbs from the runtime type through its base types and stops before
                // MonoBehaviour, so private fields of base classes are seen too. DeclaredOnly
                // keeps an inherited field from being visited twice.
                for (Type xType = xBehaviour.GetType(); xType != typeof(MonoBehaviour); xType = xType.BaseType)
                {
                    foreach (FieldInfo xField in xType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        SerializableOptions xOptions = xField.GetCustomAttribute<SerializableOptions>();
                        if (xOptions != null)
                        {
                            Check(xBehaviour, xField, xOptions, xResult);
                        }
                    }
                }
            }
            return xResult;
        }

        private static void Check(MonoBehaviour aBehaviour, FieldInfo aField, SerializableOptions aOptions, NullFinderResult aResult)
        {
            object xValue = aField.GetValue(aBehaviour);
            // A field that already has a value is never overwritten, but it still goes through the
            // null checks below.
            if (IsEmpty(xValue) && (aOptions.AutoInjectFromGameObject || aOptions.AutoInjectFromChildren || aOptions.AutoInjectFromScene))
            {
                // For a Collider[] field with FindAll, the search type is Collider; without
                // FindAll it is the field type itself.
                Type xType = aOptions.FindAll ? aField.FieldType.GetElementType() : aField.FieldType;
                List<Object> xFound = new List<Object>();
                if (aOptions.AutoInjectFromGameObject)
                {
                    xFound.AddRange(Array.FindAll(aBehaviour.GetComponents<Component>(), xType.IsInstanceOfType));
                }
                // Each later source runs only if the earlier ones found nothing. If the object has
                // no match but two children do, both children are taken, or only the first without
                // FindAll.
                if (xFound.Count == 0 && aOptions.AutoInjectFromChildren)
                {
                    xFound.AddRange(Array.FindAll(aBehaviour.GetComponentsInChildren<Component>(), xType.IsInstanceOfType));
                }
                if (xFound.Count == 0 && aOptions.AutoInjectFromScene)
                {
                    xFound.AddRange(Object.FindObjectsOfType(xType));
                }
                if (xFound.Count > 0)
                {
                    // The matches are copied into an array typed by xType, because SetValue on an
                    // array field needs that element type and not Object.
                    Array xAll = Array.CreateInstance(xType, xFound.Count);
                    Array.Copy(xFound.ToArray(), xAll, xFound.Count);
                    xValue = aOptions.FindAll ? xAll : xFound[0];
                    aField.SetValue(aBehaviour, xValue);
                    aResult.m_InjectDone++;
                }
            }
            // This uses the value after injection, so a field that was filled successfully is not
            // reported.
            if (aOptions.RequireNotNull && xValue.IsNullExt())
            {
                Report(aBehaviour, aField.Name, aResult);
            }
            if (aOptions.ContentsNotNull && xValue is IEnumerable)
            {
                int xIndex = 0;
                // xIndex advances for every element, so the logged index is the element's
                // position.
                foreach (object xElement in (IEnumerable)xValue)
                {
                    if (xElement.IsNullExt())
                    {
                        Report(aBehaviour, aField.Name + "[" + xIndex + "]", aResult);
                    }
                    xIndex++;
                }
            }
        }

        private static bool IsEmpty(object aValue)
        {
            // Only arrays count as empty when they have no items; a List with no items is left for
            // injection to skip.
            return aValue.IsNullExt() || (aValue is Array && ((Array)aValue).Length == 0);
        }

        private static void Report(MonoBehaviour aBehaviour, string aFieldName, NullFinderResult aResult)
        {
            aResult.m_NullFound++;
            // Example output: "NullFinder: Player Mover.m_Targets[2] is null".
            UnityEngine.Debug.LogError("NullFinder: " + aBehaviour.name + " " + aBehaviour.GetType().Name + "." + aFieldName + " is null");
        }
    }
}
