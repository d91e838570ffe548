/*
 * Edit-mode component that exposes a nested prefab through INestedPrefab. It forwards Asset,
 * AssetGuid and ReferenceCollection to the Prefab component on the same GameObject, and caches
 * that Prefab, the GameObject and the Transform on first read. It removes itself in play mode and
 * keeps one instance per GameObject.
 */
using UnityEngine;
using System.Linq;

namespace BrisaFen.Editor.Prefabs
{	
	/// <summary>
	/// Nested prefab class that allows to create nested prefabs.
	/// </summary>
	[ExecuteInEditMode]
	public sealed class NestedPrefab : MonoBehaviour, INestedPrefab
	{
		public Prefab Prefab
		{
			get
			{
				// Unity's this != null fails for a destroyed component, so in that case the lookup
				// is skipped and a stale or null cache is returned.
				if (_cachedPrefab == null && this != null) // prevents null reference exception
				{
					_cachedPrefab = GetComponent<Prefab>();
				}
				return _cachedPrefab;
			}
		}

		public GameObject Asset
		{
			get
			{
				if (Prefab != null)
					return Prefab.Asset;
				return null;
			}
		}

		/// <summary>
		/// Returns an empty string rather than null when no Prefab is present.
		/// </summary>
		public string AssetGuid
		{
			get
			{
				if (Prefab == null)
					return string.Empty;
				return Prefab.AssetGuid;
			}
		}

		public UnityEngine.Object Object
		{
			get
			{
				return this;
			}
		}

		public GameObject GameObject
		{
			get
			{
				if (_cachedGameObject == null && this != null) // prevents null reference exception
				{
					_cachedGameObject = this.gameObject;
				}
				return _cachedGameObject;
			}
		}

		public Transform Transform
		{
			get
			{
				if (_cachedTransform == null && this != null) // prevents null reference exception
				{
					_cachedTransform = this.transform;
				}
				return _cachedTransform;
			}
		}

		/// <summary>
		/// Null when no Prefab is present on the GameObject.
		/// </summary>
		public IReferenceCollection ReferenceCollection
		{
			get
			{
				if (Prefab == null)
					return null;
				return Prefab.ReferenceCollection;
			}
		}

		private GameObject _cachedGameObject;
		private Transform _cachedTransform;
		private Prefab _cachedPrefab;
		private GameObject _cachedRoot;
		
		private void OnEnable()
		{
			if (Application.isPlaying)
			{
				Destroy(this);
				return;
			}

			Config.SetHideFlags(this);

			// guard against multiple nested prefab components
			var prefabs = GetComponents<NestedPrefab>();
			if (prefabs.Length > 1)
			{
				Debug.LogError("Manually adding a Nested Prefab component is not allowed to prevent corruption of prefabs.");

				var used_prefab = prefabs.FirstOrDefault(p => p != null);

				for (int i = prefabs.Length-1; i > -1; i--)
				{
					if (prefabs[i] != used_prefab)
					{
						DestroyImmediate(prefabs[i], true);
					}
				}
			}
		}
	}
}
