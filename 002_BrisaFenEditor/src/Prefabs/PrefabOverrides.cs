/*
 * Stores per-property overrides for a nested prefab instance as a three-level serialized tree:
 * object records keyed by a GUID path, component records keyed by type name, and property records.
 * Public methods find an object record by exact path match and then read, create, expand/collapse
 * or prune records below it. Clean and ForEachProperty resolve each stored path against the live
 * hierarchy through GetObjectAtPath. GetSerializedPrefabOverride and ForEachProperty build
 * property-path strings that name this component's serialized fields. OnEnable removes the
 * component in play mode or wherever it is not on a nested prefab under another prefab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

using Object = UnityEngine.Object;

namespace BrisaFen.Editor.Prefabs
{
	[SaveInParent]
	[ExecuteInEditMode]
	public sealed class PrefabOverrides : MonoBehaviour
	{
		/// <summary>
		/// Re-fetched by the Prefab getter whenever it is null or its Object is null; Unity's
		/// overloaded null check makes a destroyed component count as missing.
		/// </summary>
		private IPrefab _cachedPrefab;

		public IPrefab Prefab
		{
			get
			{
				if (_cachedPrefab == null || _cachedPrefab.Object == null)
				{
					_cachedPrefab = GetComponent<IPrefab>();
				}
				return _cachedPrefab;
			}
		}

		public int Count
		{
			get { return _overrideObjects.Count; }
		}

		/// <summary>
		/// One GUID path per object record, in list order; GetObjectHierarchies and
		/// GetObjectIndices return values in the same order.
		/// </summary>
		public string[][] GetObjects()
		{
			return _overrideObjects.Select(o => o.ObjectPath).ToArray();
		}

		public string[] GetObjectHierarchies()
		{
			return _overrideObjects.Select(o => o.HierarchyPath).ToArray();
		}

		public int[] GetObjectIndices()
		{
			return _overrideObjects.Select(o => o.Index).ToArray();
		}

		/// <summary>
		/// Re-keys the record that currently matches path; returns false and changes nothing when
		/// no record matches.
		/// </summary>
		public bool SetObject(string[] path, string[] newPath)
		{
			var objectOverride = GetObjectOverride(path);
			if (objectOverride == null)
			{
				return false;
			}

			objectOverride.SetPath(newPath);
			return true;
		}

		public bool SetObjectHierarchy(string[] path, string hierarchy, int index)
		{
			var objectOverride = GetObjectOverride(path);
			if (objectOverride == null)
			{
				return false;
			}

			objectOverride.SetHierarchy(hierarchy, index);
			return true;
		}

		/// <summary>
		/// Returns null when no record exists for the path, but an empty array when the record
		/// exists without components, so callers can tell the two apart.
		/// </summary>
		public string[] GetComponents(string[] path)
		{
			var objectOverride = GetObjectOverride(path);
			if (objectOverride == null)
			{
				return null;
			}

			if (objectOverride.Components == null)
			{
				return new string[0];
			}

			return objectOverride.Components.Select(c => c.TypeName).ToArray();
		}

		/// <summary>
		/// Uses the same null-versus-empty convention as GetComponents: null for a missing object
		/// or component record, empty for a record with no properties.
		/// </summary>
		public PrefabOverride[] GetProperties(string[] path, string component)
		{
			var overrideObject = GetObjectOverride(path);
			if (overrideObject == null)
			{
				return null;
			}

			var overrideComponent = overrideObject.GetComponent(component);
			if (overrideComponent == null)
			{
				return null;
			}

			if (overrideComponent.Properties == null)
			{
				return new PrefabOverride[0];
			}

			return overrideComponent.Properties;
		}

		/// <summary>
		/// Produces each component type name followed by its property paths, each indented four
		/// spaces. With Transform holding m_LocalPosition.x and MeshRenderer holding m_Enabled, the
		/// result is "Transform\n    m_LocalPosition.x\nMeshRenderer\n    m_Enabled".
		/// </summary>
		public string GetObjectOverrides(string[] path)
		{
			var stringBuilder = new StringBuilder();
			var objectOverride = GetObjectOverride(path);
			if (objectOverride == null)
			{
				return string.Empty;
			}

			for (var i = 0; i < objectOverride.Count; i++)
			{
				var component = objectOverride.GetComponentAt(i);
				stringBuilder.Append(component.TypeName);
				stringBuilder.Append("\n");
				for (var u = 0; u < component.Count; u++)
				{
					var property = component.GetPropertyAt(u);
					stringBuilder.Append("    ");
					stringBuilder.Append(property.Path);
					if (u != component.Count - 1)
					{
						stringBuilder.Append("\n");
					}
				}

				if (i != objectOverride.Count - 1)
				{
					stringBuilder.Append("\n");
				}
			}

			return stringBuilder.ToString();
		}

		public bool GetObjectHasOverride(string[] path)
		{
			return GetObjectOverride(path) != null;
		}

		/// <summary>
		/// Expanded state is stored on the record itself; a missing record reads as collapsed, and
		/// the setters below ignore missing records.
		/// </summary>
		public bool GetComponentIsExpanded(string[] path, string component)
		{
			var overrideComponent = GetComponentOverride(path, component);
			if (overrideComponent == null)
			{
				return false;
			}

			return overrideComponent.IsExpanded;
		}

		public void SetComponentIsExpanded(string[] path, string component, bool isExpanded)
		{
			var overrideComponent = GetComponentOverride(path, component);
			if (overrideComponent == null)
			{
				return;
			}

			overrideComponent.IsExpanded = isExpanded;
		}

		public bool GetObjectIsExpanded(string[] path)
		{
			var objectOverride = GetObjectOverride(path);
			if (objectOverride == null)
			{
				return false;
			}

			return objectOverride.IsExpanded;
		}

		public void SetObjectIsExpanded(string[] path, bool isExpanded)
		{
			var objectOverride = GetObjectOverride(path);
			if (objectOverride == null)
			{
				return;
			}

			objectOverride.IsExpanded = isExpanded;
		}

		/// <summary>
		/// Receives the resolved target (a component, or the GameObject itself for the "GameObject"
		/// type name), the override record, and its serialized property path.
		/// </summary>
		public delegate void NonSerializedPrefabOverrideCallback(Object target, PrefabOverride @override, string overridePath);

		/// <summary>
		/// Gets or creates a record at each level, so repeated calls with the same arguments return
		/// the same property record instead of adding duplicates.
		/// </summary>
		public PrefabOverride AddPrefabOverride(string[] path, string component, string property)
		{
			var objectOverride = GetObjectOverride(path);
			if (objectOverride == null)
			{
				objectOverride = new PrefabOverrideObject(path);
				_overrideObjects.Add(objectOverride);
			}

			var overrideComponent = objectOverride.GetComponent(component);
			if (overrideComponent == null)
			{
				overrideComponent = objectOverride.AddComponent(component);
			}

			var overrideProperty = overrideComponent.GetProperty(property);
			if (overrideProperty == null)
			{
				overrideProperty = overrideComponent.AddProperty(property);
			}

			return overrideProperty;
		}

		/// <summary>
		/// Builds a property path relative to this component's SerializedObject. Object index 2,
		/// component index 0 and property index 3 give
		/// "_overrideObjects.Array.data[2]._overrideComponents.Array.data[0]._overrideProperties.Array.data[3]",
		/// the same form ForEachProperty passes to its callback.
		/// </summary>
		public string GetSerializedPrefabOverride(string[] path, string component, string property)
		{
			var data = new StringBuilder();
			var index = GetPrefabOverrideIndex(path);
			if (index == -1)
			{
				return string.Empty;
			}

			var objectOverride = GetPrefabOverrideAtIndex(index);
			data.Append("_overrideObjects.Array.data[" + index + "].");
			// The index variable is reused for each level once its value has been written into the
			// path.
			index = objectOverride.IndexOf(component);
			if (index == -1)
			{
				return string.Empty;
			}

			var c = objectOverride.GetComponentAt(index);
			data.Append("_overrideComponents.Array.data[" + index + "].");
			index = c.IndexOf(property);
			if (index == -1)
			{
				return string.Empty;
			}

			data.Append("_overrideProperties.Array.data[" + index + "]");
			return data.ToString();
		}

		public PrefabOverride GetPrefabOverride(string[] path, string component, string property)
		{
			var objectOverride = GetObjectOverride(path);
			if (objectOverride == null)
			{
				return null;
			}

			var overrideComponent = objectOverride.GetComponent(component);
			if (overrideComponent == null)
			{
				return null;
			}

			return overrideComponent.GetProperty(property);
		}

		/// <summary>
		/// Prunes upward: a component left with no properties is removed, then an object left with
		/// no components, so removal through this method leaves no empty records on that path.
		/// </summary>
		public void RemovePrefabOverride(string[] path, string component, string property)
		{
			var objectOverride = GetObjectOverride(path);
			if (objectOverride == null)
			{
				return;
			}

			var overrideComponent = objectOverride.GetComponent(component);
			if (overrideComponent == null)
			{
				return;
			}

			overrideComponent.RemoveProperty(property);

			if (overrideComponent.Count > 0)
			{
				return;
			}

			objectOverride.RemoveComponent(overrideComponent);

			if (objectOverride.Count > 0)
			{
				return;
			}

			_overrideObjects.Remove(objectOverride);
		}

		/// <summary>
		/// Walks backwards so that RemoveAt does not skip entries. It returns how many null
		/// records, unresolvable objects and missing components it removed. When the GUID path
		/// fails, a non-null getObjectPath is given and a hierarchy path is stored, it finds the
		/// object relative to this transform and re-keys the record with getObjectPath's result.
		/// </summary>
		public int Clean(Func<GameObject, string[]> getObjectPath)
		{
			var counter = 0;
			for (var i = _overrideObjects.Count - 1; i > -1; i--)
			{
				if (_overrideObjects[i] == null)
				{
					if (Config.DEBUG_WARNING)
					{
						Console.LogWarning("Object Override is null", null);
					}
					counter++;
					_overrideObjects.RemoveAt(i);
					continue;
				}

				var targetObject = GetObjectAtPath(this, _overrideObjects[i].ObjectPath);

				if (targetObject == null && getObjectPath != null && !string.IsNullOrEmpty(_overrideObjects[i].HierarchyPath))
				{
					var tr = transform.Find(_overrideObjects[i].HierarchyPath);
					if (tr != null)
					{
						// Index 0 keeps the Find result; a larger index picks the sibling of the same name
						// at that position, and an index past the last one also keeps the Find result.
						if (_overrideObjects[i].Index > 0 && tr.parent != null)
						{
							// Counts same-named siblings, including the Find result. For Index 2
							// and children B, C, B, B, the counter reaches 2 at the fourth child,
							// which is chosen.
							var index = 0;
							for (var u = 0; u < tr.parent.childCount; u++)
							{
								var child = tr.parent.GetChild(u);
								if (child.name != tr.name)
									continue;

								if (index == _overrideObjects[i].Index)
								{
									tr = child;
									break;
								}

								index++;
							}
						}

						targetObject = tr.gameObject;
						var path = getObjectPath(targetObject);
						_overrideObjects[i].SetPath(path);
					}
				}

				if (targetObject == null)
				{
					if (Config.DEBUG_WARNING)
					{
						Console.LogWarning("GameObject is null", null);
					}
					counter++;
					_overrideObjects.RemoveAt(i);
					continue;
				}

				// Walks components backwards because RemoveComponent(u) shifts later entries. The
				// type name "GameObject" stands for the object itself, so it is never removed.
				for (var u = _overrideObjects[i].Components.Length - 1; u > -1; u--)
				{
					var overrideComponent = _overrideObjects[i].Components[u];

					if (overrideComponent.TypeName != "GameObject" && targetObject.GetComponent(overrideComponent.TypeName) == null)
					{
						if (Config.DEBUG_WARNING)
						{
							Console.LogWarning("Component is null", null);
						}
						counter++;
						_overrideObjects[i].RemoveComponent(u);

						continue;
					}
				}
			}

			return counter;
		}

		/// <summary>
		/// Resolves targets like Clean but changes nothing and has no hierarchy fallback. Its count
		/// covers skipped null records, unresolved objects and missing components; null properties
		/// only log a warning. The indices in each path string are list positions, so the backward
		/// iteration order does not change them.
		/// </summary>
		public int ForEachProperty(NonSerializedPrefabOverrideCallback action)
		{
			var counter = 0;
			for (var i = _overrideObjects.Count - 1; i > -1; i--)
			{
				if (_overrideObjects[i] == null)
				{
					if (Config.DEBUG_WARNING)
					{
						Console.LogWarning("Object Override is null", null);
					}
					counter++;
					continue;
				}

				var targetObject = GetObjectAtPath(this, _overrideObjects[i].ObjectPath);
				if (targetObject == null)
				{
					if (Config.DEBUG_WARNING)
					{
						Console.LogWarning("GameObject is null", null);
					}
					counter++;
					continue;
				}

				for (var u = _overrideObjects[i].Components.Length - 1; u > -1; u--)
				{
					var overrideComponent = _overrideObjects[i].Components[u];
					Object component = overrideComponent.TypeName != "GameObject" ? (Object)targetObject.GetComponent(overrideComponent.TypeName) : targetObject;

					if (component == null)
					{
						if (Config.DEBUG_WARNING)
						{
							Console.LogWarning("Component is null", null);
						}
						counter++;
						continue;
					}

					for (var j = 0; j < overrideComponent.Properties.Length; j++)
					{
						if (overrideComponent.Properties[j] == null)
						{
							if (Config.DEBUG_WARNING)
							{
								Console.LogWarning("Prefab Override is null", null);
							}
							continue;
						}

						action(component, overrideComponent.Properties[j], "_overrideObjects.Array.data[" + i + "]._overrideComponents.Array.data[" + u + "]._overrideProperties.Array.data[" + j + "]");
					}
				}
			}

			return counter;
		}

		/// <summary>
		/// Hidden from the inspector but serialized. Its name is written into the property-path
		/// strings above, so renaming it would break those paths.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private List<PrefabOverrideObject> _overrideObjects = new List<PrefabOverrideObject>();

		/// <summary>
		/// In play mode the component removes itself with a deferred Destroy. In edit mode it is
		/// destroyed at once unless it has a parent, an IPrefab and an INestedPrefab on its own
		/// object, and an IPrefab on some ancestor.
		/// </summary>
		private void OnEnable()
		{
			if (Application.isPlaying)
			{
				Destroy(this);
				return;
			}

			if (transform.parent == null)
			{
				Debug.LogWarning("PrefabOverrides can only be added to a nested prefab");
				DestroyImmediate(this);
				return;
			}

			if (Prefab == null)
			{
				Debug.LogWarning("PrefabOverrides can only be added to a nested prefab");
				DestroyImmediate(this);
				return;
			}

			if (GetComponent<INestedPrefab>() == null)
			{
				Debug.LogWarning("PrefabOverrides can only be added to a nested prefab");
				DestroyImmediate(this);
				return;
			}

			// Starts the search at the parent, so this object's own IPrefab does not satisfy the
			// check.
			if (transform.parent.GetComponentInParent<IPrefab>() == null)
			{
				Debug.LogWarning("PrefabOverrides can only be added to a nested prefab");
				DestroyImmediate(this);
				return;
			}

			var components = GetComponents<PrefabOverrides>();
			if (components.Length > 1)
			{
				Debug.LogError("Multiple PrefabOverrides components on a GameObject are not allowed.");

				// Keeps the first non-null instance and destroys every other one, passing true so
				// that destruction is also allowed on asset objects.
				var first = components.FirstOrDefault(p => p != null);
				for (var i = components.Length - 1; i > -1; i--)
				{
					if (components[i] != first)
					{
						DestroyImmediate(components[i], true);
					}
				}
			}
		}

		/// <summary>
		/// No bounds check; the only caller passes an index already returned by
		/// GetPrefabOverrideIndex.
		/// </summary>
		private PrefabOverrideObject GetPrefabOverrideAtIndex(int index)
		{
			return _overrideObjects[index];
		}

		/// <summary>
		/// Returns the first entry whose path equals the given one element by element, or -1.
		/// </summary>
		private int GetPrefabOverrideIndex(string[] path)
		{
			var index = -1;
			for (var i = 0; i < _overrideObjects.Count; i++)
			{
				// Lengths are compared first, so the element loop stays within both arrays.
				if (_overrideObjects[i].ObjectPath.Length == path.Length)
				{
					var pathMismatch = false;
					for (var u = 0; u < _overrideObjects[i].ObjectPath.Length; u++)
					{
						if (_overrideObjects[i].ObjectPath[u] != path[u])
						{
							pathMismatch = true;
							break;
						}
					}

					if (!pathMismatch)
					{
						index = i;
						break;
					}
				}
			}

			return index;
		}

		/// <summary>
		/// Returns null when either the object record or its component record is missing.
		/// </summary>
		internal PrefabOverrideComponent GetComponentOverride(string[] path, string component)
		{
			var objectOverride = GetObjectOverride(path);
			if (objectOverride == null)
			{
				return null;
			}

			var overrideComponent = objectOverride.GetComponent(component);
			if (overrideComponent == null)
			{
				return null;
			}

			return overrideComponent;
		}

		internal PrefabOverrideObject GetObjectOverride(string[] path)
		{
			var index = GetPrefabOverrideIndex(path);
			if (index < 0)
			{
				return null;
			}
			return _overrideObjects[index];
		}

		/// <summary>
		/// Starts from the prefab's transform. Each path element except the last is matched against
		/// the PrefabGuid of IPrefab components in the current subtree, which then becomes the new
		/// root; the last element is matched against a Guid component's Value. For ["p1","g7"], it
		/// finds the prefab with PrefabGuid "p1", then the object whose Guid is "g7" beneath it. An
		/// empty path returns the prefab's own GameObject.
		/// </summary>
		public static GameObject GetObjectAtPath(PrefabOverrides properties, string[] path)
		{
			if (properties == null || properties.Prefab == null || properties.Prefab.Object == null)
			{
				return null;
			}

			var targetObject = properties.Prefab.Transform;
			for (var i = 0; i < path.Length; i++)
			{
				if (i == path.Length - 1)
				{
					targetObject = GetGameObjectWithGuid(targetObject, path[i]);
				}
				else
				{
					targetObject = GetPrefabWithGuid(targetObject, path[i]);
				}

				if (targetObject == null)
				{
					return null;
				}
			}
			return targetObject != null ? targetObject.gameObject : null;
		}

		internal static Transform GetGameObjectWithGuid(Transform root, string guid)
		{
			// GetComponentsInChildren includes the root and inactive children, and the first match
			// in its order wins.
			var guids = root.GetComponentsInChildren<Guid>(true);
			foreach (var c in guids)
			{
				if (c.Value == guid)
				{
					return c.transform;
				}
			}
			return null;
		}

		internal static Transform GetPrefabWithGuid(Transform root, string guid)
		{
			var prefabs = root.GetComponentsInChildren<IPrefab>(true);
			foreach (var p in prefabs)
			{
				if (p.PrefabGuid == guid)
				{
					return p.Transform;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the ObjectGuid value of the nearest ancestor carrying an IPrefab, starting at
		/// the parent, or an empty string when there is none.
		/// </summary>
		private string GetParentGuid()
		{
			var tr = transform.parent;
			while (tr != null)
			{
				var prefab = tr.GetComponent<IPrefab>();
				if (prefab != null)
				{
					return prefab.ObjectGuid.Value;
				}
				tr = tr.parent;
			}
			return string.Empty;
		}
	}
}
