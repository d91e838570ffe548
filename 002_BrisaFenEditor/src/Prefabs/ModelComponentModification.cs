/*
 * Edit-mode component, excluded from prefabs by DontSaveInPrefab, that holds a serialized set of
 * Component references with no duplicates. It removes itself in play mode and keeps only one
 * instance per GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace BrisaFen.Editor.Prefabs
{
	[ExecuteInEditMode]
	[DontSaveInPrefab]
	public class ModelComponentModification : MonoBehaviour
	{
		[SerializeField] private List<Component> _components = new List<Component>();
		
		/// <summary>
		/// Returns a copy, so changing the array does not change the stored list.
		/// </summary>
		public Component[] Components
		{
			get
			{
				return _components.ToArray();
			}
		}

		public int Count
		{
			get
			{
				return _components.Count;
			}
		}

		public void Clear()
		{
			_components.Clear();
		}

		public bool Contains(Component component)
		{
			return _components.Contains(component);
		}

		public void AddComponent(Component component)
		{
			if (_components.Contains(component))
				return;
			_components.Add(component);
		}

		public bool RemoveComponent(Component component)
		{
			return _components.Remove(component);
		}
		
		private void OnEnable()
		{
			if (Application.isPlaying)
			{
				Destroy(this);
				return;
			}

			Config.SetHideFlags(this);

			// guard against multiple components
			var mod = GetComponents<ModelComponentModification>();
			if (mod.Length > 1)
			{
				Debug.LogError("Adding multiple ModelComponentModification components is not allowed.");

				// The first component is kept and every later one is destroyed, iterating from the
				// end.
				var used_mod = mod.FirstOrDefault(g => g != null);

				for (int i = mod.Length-1; i > -1; i--)
				{
					if (mod[i] != used_mod)
					{
						DestroyImmediate(mod[i], true);
					}
				}
			}
		}
	}
}
