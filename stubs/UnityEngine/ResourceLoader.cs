// Stand-in only (no Unity counterpart): reads the asset descriptions of Resources/<path>.json (prefabs, ScriptableObjects, described art)
// into objects, setting their serialized fields as Unity's deserializer would, then OnAfterDeserialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class ResourceLoader
	{
		private sealed class Context
		{
			public string m_Path;
			public GameObject m_Root;
			public readonly List<ISerializationCallbackReceiver> m_Receivers = new List<ISerializationCallbackReceiver>();
		}

		private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		private static bool s_AssembliesLoaded;

		#region Types
		// A type by full or short name, over the assemblies that use the engine.
		internal static Type FindType(string aName)
		{
			Type found;
			if (s_Types.TryGetValue(aName, out found))
			{
				return found;
			}
			if (!s_AssembliesLoaded)
			{
				s_AssembliesLoaded = true;
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
					{
						if (!reference.Name.StartsWith("System", StringComparison.Ordinal) && !reference.Name.StartsWith("Microsoft", StringComparison.Ordinal))
						{
							try
							{
								Assembly.Load(reference);
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
			List<Type> matches = new List<Type>();
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly != typeof(Object).Assembly && Array.TrueForAll(assembly.GetReferencedAssemblies(), aReference => aReference.Name != typeof(Object).Assembly.GetName().Name))
				{
					continue;
				}
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException exception)
				{
					types = Array.FindAll(exception.Types, aType => aType != null);
				}
				foreach (Type type in types)
				{
					if (type.FullName == aName)
					{
						matches.Clear();
						matches.Add(type);
						break;
					}
					if (type.Name == aName)
					{
						matches.Add(type);
					}
				}
				if (matches.Count == 1 && matches[0].FullName == aName)
				{
					break;
				}
			}
			if (matches.Count > 1)
			{
				Debug.LogError("Resources: the type name '" + aName + "' is ambiguous; give its full name.");
			}
			found = matches.Count == 1 ? matches[0] : null;
			s_Types[aName] = found;
			return found;
		}
		#endregion

		#region Loading
		// The object a description file describes (a prefab's root GameObject, or the asset), or null without a file.
		internal static Object Load(string aPath)
		{
			string file = Path.Combine(Resources.RootPath, aPath + ".json");
			if (!File.Exists(file))
			{
				return null;
			}
			JObject description = JObject.Parse(File.ReadAllText(file));
			Context context = new Context { m_Path = aPath };
			string typeName = (string)description["type"];
			string name = aPath.Substring(aPath.LastIndexOf('/') + 1);
			if (typeName == null || typeName == "GameObject" || typeName == "UnityEngine.GameObject")
			{
				List<KeyValuePair<JObject, Component>> components = new List<KeyValuePair<JObject, Component>>();
				context.m_Root = BuildObject(description, null, name, components);
				Resources.s_Cache[aPath] = context.m_Root;
				SetComponentFields(components, context);
				ObjectCloner.AfterDeserialize(context.m_Receivers);
				return context.m_Root;
			}
			Type type = FindType(typeName);
			if (type == null || !typeof(Object).IsAssignableFrom(type))
			{
				Debug.LogError("Resources: " + aPath + ": unknown asset type '" + typeName + "'.");
				return null;
			}
			Object asset = (Object)ObjectCloner.CreateInstance(type);
			asset.name = name;
			Resources.s_Cache[aPath] = asset;
			SetFields(asset, description["fields"] as JObject, context);
			if (asset is ISerializationCallbackReceiver receiver)
			{
				context.m_Receivers.Add(receiver);
			}
			ObjectCloner.AfterDeserialize(context.m_Receivers);
			return asset;
		}

		// Builds a scene description's root objects ("children" of its root; the root itself is dropped) as live objects.
		internal static List<GameObject> LoadScene(string aFile)
		{
			JObject description = JObject.Parse(File.ReadAllText(aFile));
			Context context = new Context { m_Path = aFile };
			List<KeyValuePair<JObject, Component>> components = new List<KeyValuePair<JObject, Component>>();
			context.m_Root = BuildObject(description, null, "Scene", components);
			SetComponentFields(components, context);
			ObjectCloner.AfterDeserialize(context.m_Receivers);
			List<GameObject> roots = new List<GameObject>();
			foreach (Transform child in context.m_Root.transform.m_Children.ToArray())
			{
				child.SetParent(null, false);
				roots.Add(child.gameObject);
			}
			context.m_Root.m_Destroyed = true;
			foreach (GameObject root in roots)
			{
				foreach (GameObject gameObject in root.Hierarchy())
				{
					gameObject.m_IsAsset = false;
					GameObject.s_All.Add(gameObject);
				}
			}
			foreach (GameObject root in roots)
			{
				EngineLoop.Awaken(root);
			}
			return roots;
		}

		private static GameObject BuildObject(JObject aNode, Transform aParent, string aDefaultName, List<KeyValuePair<JObject, Component>> aComponents)
		{
			JArray components = aNode["components"] as JArray ?? new JArray();
			List<Type> types = new List<Type>();
			foreach (JToken entry in components)
			{
				string typeName = (string)entry["type"];
				Type type = typeName == null ? null : FindType(typeName);
				if (type == null || !typeof(Component).IsAssignableFrom(type))
				{
					Debug.LogError("Resources: unknown component type '" + typeName + "'.");
				}
				types.Add(type);
			}
			GameObject gameObject = new GameObject((string)aNode["name"] ?? aDefaultName, types.Exists(aType => aType == typeof(RectTransform)));
			gameObject.m_ActiveSelf = (bool?)aNode["active"] ?? true;
			gameObject.layer = (int?)aNode["layer"] ?? 0;
			gameObject.tag = (string)aNode["tag"] ?? "Untagged";
			if (aParent != null)
			{
				gameObject.transform.SetParent(aParent, false);
			}
			for (int i = 0; i < types.Count; i++)
			{
				if (types[i] == null || !typeof(Component).IsAssignableFrom(types[i]))
				{
					continue;
				}
				Component component = typeof(Transform).IsAssignableFrom(types[i]) ? gameObject.transform : (Component)ObjectCloner.CreateInstance(types[i]);
				if (component != gameObject.transform)
				{
					gameObject.AddComponentInternal(component);
				}
				if (component is Behaviour behaviour)
				{
					behaviour.m_Enabled = (bool?)components[i]["enabled"] ?? true;
				}
				aComponents.Add(new KeyValuePair<JObject, Component>((JObject)components[i], component));
			}
			if (aNode["children"] is JArray children)
			{
				foreach (JToken child in children)
				{
					BuildObject((JObject)child, gameObject.transform, "GameObject", aComponents);
				}
			}
			return gameObject;
		}

		private static void SetComponentFields(List<KeyValuePair<JObject, Component>> aComponents, Context aContext)
		{
			foreach (KeyValuePair<JObject, Component> pair in aComponents)
			{
				SetFields(pair.Value, pair.Key["fields"] as JObject, aContext);
				if (pair.Value is ISerializationCallbackReceiver receiver)
				{
					aContext.m_Receivers.Add(receiver);
				}
			}
		}
		#endregion

		#region Fields
		private static void SetFields(object aTarget, JObject aFields, Context aContext)
		{
			if (aFields == null)
			{
				return;
			}
			foreach (JProperty property in aFields.Properties())
			{
				// Any field found is set, serialized or not, unlike Unity, which restores only the
				// fields its serializer writes.
				MemberInfo member = FindMember(aTarget.GetType(), property.Name);
				if (member == null)
				{
					// Unity drops data for a missing field without a message, while here each one
					// logs a warning.
					Debug.LogWarning("Resources: " + aContext.m_Path + ": " + aTarget.GetType().Name + " has no field '" + property.Name + "'.");
					continue;
				}
				try
				{
					if (member is FieldInfo field)
					{
						field.SetValue(aTarget, Convert(property.Value, field.FieldType, field.GetValue(aTarget), aContext));
					}
					else
					{
						PropertyInfo setter = (PropertyInfo)member;
						setter.SetValue(aTarget, Convert(property.Value, setter.PropertyType, setter.CanRead ? setter.GetValue(aTarget) : null, aContext));
					}
				}
				catch (Exception exception)
				{
					Debug.LogError("Resources: " + aContext.m_Path + ": field '" + property.Name + "' of " + aTarget.GetType().Name + ": " + exception.Message);
				}
			}
		}

		// A field by its name (any visibility, inherited too), else a settable property or its backing field (also "text" for "m_Text").
		private static MemberInfo FindMember(Type aType, string aName)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			List<string> names = new List<string> { aName };
			if (aName.StartsWith("m_", StringComparison.Ordinal) && aName.Length > 2)
			{
				string bare = aName.Substring(2);
				names.Add(bare);
				names.Add(char.ToLowerInvariant(bare[0]) + bare.Substring(1));
			}
			foreach (string name in names)
			{
				for (Type type = aType; type != null; type = type.BaseType)
				{
					FieldInfo field = type.GetField(name, flags);
					if (field != null)
					{
						return field;
					}
					PropertyInfo property = type.GetProperty(name, flags);
					// Unity's deserializer writes fields only, while here a settable property is
					// written through its setter, so setter code runs during loading.
					if (property != null && property.GetSetMethod(true) != null && property.GetIndexParameters().Length == 0)
					{
						return property;
					}
					field = type.GetField("<" + name + ">k__BackingField", flags);
					if (field != null)
					{
						return field;
					}
				}
			}
			return null;
		}

		private static object Convert(JToken aToken, Type aType, object aCurrent, Context aContext)
		{
			if (aToken == null || aToken.Type == JTokenType.Null)
			{
				// A null for a serializable class gives null here, while Unity's deserializer
				// gives such fields an empty instance instead.
				return aType.IsValueType ? Activator.CreateInstance(aType) : null;
			}
			if (typeof(Object).IsAssignableFrom(aType))
			{
				return ConvertObject(aToken, aType, aContext);
			}
			if (typeof(UnityEventBase).IsAssignableFrom(aType) && aToken is JArray listeners)
			{
				UnityEventBase unityEvent = (UnityEventBase)(aCurrent ?? ObjectCloner.CreateInstance(aType));
				unityEvent.m_PersistentCalls.Clear();
				foreach (JToken listener in listeners)
				{
					unityEvent.m_PersistentCalls.Add(ConvertListener((JObject)listener, aContext));
				}
				return unityEvent;
			}
			if (aType.IsEnum)
			{
				return aToken.Type == JTokenType.String ? Enum.Parse(aType, (string)aToken) : Enum.ToObject(aType, (long)aToken);
			}
			if (aType.IsArray && aToken is JArray items)
			{
				Array array = Array.CreateInstance(aType.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					array.SetValue(Convert(items[i], aType.GetElementType(), null, aContext), i);
				}
				return array;
			}
			if (aType.IsGenericType && aType.GetGenericTypeDefinition() == typeof(List<>) && aToken is JArray elements)
			{
				IList list = (IList)Activator.CreateInstance(aType);
				foreach (JToken element in elements)
				{
					list.Add(Convert(element, aType.GetGenericArguments()[0], null, aContext));
				}
				return list;
			}
			if (aToken is JObject nested && !aType.IsPrimitive && aType != typeof(string) && (aType.IsValueType || ObjectCloner.IsSerializable(aType)))
			{
				object value = ObjectCloner.CreateInstance(aType);
				SetFields(value, nested, aContext);
				if (value is ISerializationCallbackReceiver receiver)
				{
					aContext.m_Receivers.Add(receiver);
				}
				return value;
			}
			if (aType == typeof(object))
			{
				return ((JValue)aToken).Value;
			}
			return aToken.ToObject(aType);
		}

		// {"asset": path} another asset, {"ref": path, "component": type} an object of the same prefab ("" = its root).
		private static Object ConvertObject(JToken aToken, Type aType, Context aContext)
		{
			if (aToken.Type == JTokenType.String)
			{
				return Resources.Load((string)aToken, aType);
			}
			JObject reference = (JObject)aToken;
			if (reference["asset"] != null)
			{
				return Resources.Load((string)reference["asset"], aType);
			}
			if (reference["ref"] == null || aContext.m_Root == null)
			{
				return null;
			}
			GameObject target = FindInPrefab(aContext, (string)reference["ref"]);
			if (target == null)
			{
				return null;
			}
			string componentName = (string)reference["component"];
			if (componentName != null)
			{
				Type componentType = FindType(componentName);
				return componentType == null ? null : target.GetComponent(componentType);
			}
			if (aType == typeof(GameObject) || aType == typeof(Object))
			{
				return target;
			}
			return typeof(Component).IsAssignableFrom(aType) ? target.GetComponent(aType) : null;
		}

		private static GameObject FindInPrefab(Context aContext, string aPath)
		{
			if (string.IsNullOrEmpty(aPath))
			{
				return aContext.m_Root;
			}
			Transform found = aContext.m_Root.transform.Find(aPath);
			if (found == null)
			{
				Debug.LogError("Resources: " + aContext.m_Path + ": no object '" + aPath + "' in the prefab.");
				return null;
			}
			return found.gameObject;
		}

		// {"target": object path, "component": type, "method": name, "arg": constant}: the target is that component (or the object).
		private static UnityEventBase.PersistentCall ConvertListener(JObject aListener, Context aContext)
		{
			UnityEventBase.PersistentCall call = new UnityEventBase.PersistentCall { m_MethodName = (string)aListener["method"] };
			GameObject target = aContext.m_Root == null ? null : FindInPrefab(aContext, (string)aListener["target"] ?? string.Empty);
			if (target == null)
			{
				return call;
			}
			string componentName = (string)aListener["component"];
			Type componentType = componentName == null ? null : FindType(componentName);
			call.m_Target = componentType == null ? (Object)target : target.GetComponent(componentType);
			if (call.m_Target == null)
			{
				Debug.LogError("Resources: " + aContext.m_Path + ": no " + componentName + " on '" + target.name + "' for " + call.m_MethodName + ".");
			}
			JToken argument = aListener["arg"];
			if (argument != null && call.m_Target != null)
			{
				MethodInfo method = UnityEventBase.FindListenerMethod(call.m_Target.GetType(), call.m_MethodName, 1);
				call.m_Argument = method == null ? null : Convert(argument, method.GetParameters()[0].ParameterType, null, aContext);
			}
			return call;
		}
		#endregion
	}
}
