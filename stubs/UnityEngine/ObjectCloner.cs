// Stand-in only (no Unity counterpart): Instantiate's copy, field by field as Unity's serializer copies (public or [SerializeField],
// not [NonSerialized]; every field of the engine's own types), references into the copied hierarchy pointing into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		private const int MaxDepth = 10;
		private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object aOriginal, Transform aParent, bool aWorldPositionStays, Vector3? aPosition, Quaternion? aRotation)
		{
			if (!aOriginal)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = aOriginal is Component ? ((Component)aOriginal).m_GameObject : aOriginal as GameObject;
			if (source == null)
			{
				Object copy = CloneAsset(aOriginal);
				copy.name = aOriginal.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneHierarchy(source, map);
			root.name = source.name + "(Clone)";
			if (aParent != null)
			{
				root.transform.SetParent(aParent, aWorldPositionStays);
			}
			if (aPosition.HasValue)
			{
				root.transform.position = aPosition.Value;
				root.transform.rotation = aRotation.Value;
			}
			MakeLive(root);
			return map[aOriginal];
		}

		// Turns a built hierarchy (asset mode) into live objects and runs Awake/OnEnable on its active ones.
		internal static void MakeLive(GameObject aRoot)
		{
			foreach (GameObject gameObject in aRoot.Hierarchy())
			{
				gameObject.m_IsAsset = false;
				GameObject.s_All.Add(gameObject);
			}
			EngineLoop.Awaken(aRoot);
		}

		// Copies a hierarchy in asset mode (no lifecycle yet); aMap receives original -> copy for every object and component.
		internal static GameObject CloneHierarchy(GameObject aSource, Dictionary<Object, Object> aMap)
		{
			List<KeyValuePair<Component, Component>> components = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObject(aSource, null, aMap, components);
			Func<Object, Object> remap = aObject =>
			{
				Object mapped;
				return aObject != null && aMap.TryGetValue(aObject, out mapped) ? mapped : aObject;
			};
			List<ISerializationCallbackReceiver> receivers = new List<ISerializationCallbackReceiver>();
			foreach (KeyValuePair<Component, Component> pair in components)
			{
				CopyFields(pair.Key, pair.Value, remap, 0, receivers);
				if (pair.Value is ISerializationCallbackReceiver receiver)
				{
					receivers.Add(receiver);
				}
			}
			AfterDeserialize(receivers);
			return root;
		}

		private static GameObject CloneObject(GameObject aSource, Transform aParent, Dictionary<Object, Object> aMap, List<KeyValuePair<Component, Component>> aComponents)
		{
			GameObject copy = new GameObject(aSource.name, aSource.transform is RectTransform);
			copy.m_ActiveSelf = aSource.m_ActiveSelf;
			copy.tag = aSource.tag;
			copy.layer = aSource.layer;
			aMap[aSource] = copy;
			foreach (Component component in aSource.m_Components)
			{
				if (component.m_Destroyed)
				{
					continue;
				}
				Component clone = component is Transform ? copy.transform : (Component)CreateInstance(component.GetType());
				if (!(component is Transform))
				{
					copy.AddComponentInternal(clone);
				}
				aMap[component] = clone;
				aComponents.Add(new KeyValuePair<Component, Component>(component, clone));
			}
			if (aParent != null)
			{
				copy.transform.SetParent(aParent, false);
			}
			foreach (Transform child in aSource.transform.m_Children)
			{
				CloneObject(child.gameObject, copy.transform, aMap, aComponents);
			}
			return copy;
		}

		private static Object CloneAsset(Object aOriginal)
		{
			if (aOriginal is Material material)
			{
				return new Material(material);
			}
			Object copy = (Object)CreateInstance(aOriginal.GetType());
			List<ISerializationCallbackReceiver> receivers = new List<ISerializationCallbackReceiver>();
			CopyFields(aOriginal, copy, aObject => aObject, 0, receivers);
			if (copy is ISerializationCallbackReceiver receiver)
			{
				receivers.Add(receiver);
			}
			AfterDeserialize(receivers);
			return copy;
		}

		internal static void AfterDeserialize(List<ISerializationCallbackReceiver> aReceivers)
		{
			foreach (ISerializationCallbackReceiver receiver in aReceivers)
			{
				try
				{
					receiver.OnAfterDeserialize();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}

		#region Serialized fields
		// A new object as Unity's serializer makes one: through the parameterless constructor if there is one.
		internal static object CreateInstance(Type aType)
		{
			if (aType.IsValueType || aType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(aType, true);
			}
			return RuntimeHelpers.GetUninitializedObject(aType);
		}

		private static bool IsEngineType(Type aType)
		{
			return aType.Assembly == typeof(Object).Assembly;
		}

		// The fields Unity serializes: public or [SerializeField], not [NonSerialized]; for the engine's own types, all.
		internal static FieldInfo[] SerializedFields(Type aType)
		{
			FieldInfo[] fields;
			if (s_Fields.TryGetValue(aType, out fields))
			{
				return fields;
			}
			List<FieldInfo> found = new List<FieldInfo>();
			for (Type type = aType; type != null && type != typeof(Object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly && !IsEngineType(type) || !IsSerializable(field.FieldType))
					{
						continue;
					}
					if (field.IsPublic || IsEngineType(type) || field.IsDefined(typeof(SerializeFieldAttribute), true))
					{
						found.Add(field);
					}
				}
			}
			fields = found.ToArray();
			s_Fields[aType] = fields;
			return fields;
		}

		internal static bool IsSerializable(Type aType)
		{
			// Fields typed object pass here, unlike Unity's serializer, which skips them.
			if (aType.IsPrimitive || aType.IsEnum || aType == typeof(string) || aType == typeof(decimal) || aType == typeof(object))
			{
				return true;
			}
			if (typeof(Object).IsAssignableFrom(aType) || typeof(UnityEventBase).IsAssignableFrom(aType))
			{
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(aType) || aType.IsPointer || aType.IsInterface || aType.IsAbstract)
			{
				return false;
			}
			if (aType.IsArray)
			{
				// Arrays of arrays and lists of lists pass through this recursion, while Unity's
				// serializer does not serialize such nested collections.
				return aType.GetArrayRank() == 1 && IsSerializable(aType.GetElementType());
			}
			if (aType.IsGenericType && aType.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(aType.GetGenericArguments()[0]);
			}
			// Any struct passes here, while Unity serializes a struct of the game only when it
			// carries [Serializable].
			if (aType.IsValueType)
			{
				return true;
			}
			return aType.IsDefined(typeof(SerializableAttribute), false) && (aType.Namespace == null || !aType.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		// Copies the serialized fields; plain public fields of other types are carried over where the copy has none.
		private static void CopyFields(object aSource, object aCopy, Func<Object, Object> aRemap, int aDepth, List<ISerializationCallbackReceiver> aReceivers)
		{
			Type type = aSource.GetType();
			foreach (FieldInfo field in SerializedFields(type))
			{
				field.SetValue(aCopy, CloneValue(field.GetValue(aSource), aRemap, aDepth, aReceivers));
			}
			for (Type declaring = type; declaring != null && !IsEngineType(declaring); declaring = declaring.BaseType)
			{
				foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					// Unity's copy leaves such fields as the new object's own initializers set
					// them instead of carrying the source's values over.
					if (!field.IsInitOnly && !IsSerializable(field.FieldType) && !typeof(Delegate).IsAssignableFrom(field.FieldType) && field.GetValue(aCopy) == null)
					{
						field.SetValue(aCopy, field.GetValue(aSource));
					}
				}
			}
		}

		private static object CloneValue(object aValue, Func<Object, Object> aRemap, int aDepth, List<ISerializationCallbackReceiver> aReceivers)
		{
			// A null field of a serializable class stays null in the copy, while Unity's
			// serializer has no null for such classes and gives an empty instance.
			if (aValue == null)
			{
				return null;
			}
			if (aValue is Object unityObject)
			{
				return aRemap(unityObject);
			}
			Type type = aValue.GetType();
			if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && !IsEngineType(type) && (type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal)))
			{
				// A struct of the game (aValue is a boxed copy): its references into the hierarchy must point into the copy.
				CopyFields(aValue, aValue, aRemap, aDepth + 1, aReceivers);
				return aValue;
			}
			if (type.IsValueType || aValue is string)
			{
				return aValue;
			}
			if (aDepth >= MaxDepth)
			{
				return null;
			}
			if (aValue is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CloneValue(array.GetValue(i), aRemap, aDepth + 1, aReceivers), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)aValue)
				{
					copy.Add(CloneValue(item, aRemap, aDepth + 1, aReceivers));
				}
				return copy;
			}
			if (!IsSerializable(type))
			{
				return aValue;
			}
			object clone = CreateInstance(type);
			CopyFields(aValue, clone, aRemap, aDepth + 1, aReceivers);
			if (clone is ISerializationCallbackReceiver receiver)
			{
				aReceivers.Add(receiver);
			}
			return clone;
		}
		#endregion
	}
}
