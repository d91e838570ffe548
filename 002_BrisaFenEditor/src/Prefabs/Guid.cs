/*
 * Edit-mode component that gives a GameObject a serialized string id and finds the Prefab
 * component, either on the same object or on the nearest ancestor holding one. The equality
 * operator compares ids. For objects inside nested prefab instances of the same asset it also
 * compares PrefabGuid, so equal ids in different nested instances can still differ.
 * AreEqualHierarchy extends this check up the chain of IPrefab ancestors to a given root. In play
 * mode the component removes itself, and in the editor it keeps at most one Guid per GameObject.
 */
using UnityEngine;
using System.Linq;

namespace BrisaFen.Editor.Prefabs
{
	/// <summary>
	/// Guid hierarchies identify unique hierarchies and allow to keep track of changes in prefabs.
	/// </summary>
	[ExecuteInEditMode]
	public sealed class Guid : MonoBehaviour
	{
        /// <summary>
        /// The value of the attached Guid.
        /// </summary>
        [HideInInspector]
        [SerializeField]
		private string _guid;

		[HideInInspector]
		private Prefab _prefab;
		private Prefab _cachedParentPrefab;

		[HideInInspector]
		private bool _isCached;
		[HideInInspector]
		private bool _hasPrefab;
		private Prefab _parentPrefab;

		public string Value
		{
			get
			{
				return _guid;
			}
			private set
			{
				_guid = value;
			}
		}

		public Prefab PrefabOrParentPrefab
		{
			get
			{
				return Prefab ?? ParentPrefab;
			}
		}

		/// <summary>
		/// Re-runs Cache when nothing was cached yet, or when a Prefab found earlier has since been
		/// destroyed. If caching found no Prefab, one added later is only picked up by calling
		/// Cache.
		/// </summary>
		public Prefab Prefab
		{
			get
			{
				if (!_isCached || (_hasPrefab && _prefab == null))
					Cache();
				return _prefab;
			}
			private set
			{
				_prefab = value;
			}
		}

		/// <summary>
		/// When no ancestor holds a Prefab the cache stays null, so the search repeats on every
		/// read until one is found.
		/// </summary>
		public Prefab ParentPrefab
		{
			get
			{
				if (_cachedParentPrefab == null)
				{
					_cachedParentPrefab = GetParentPrefab();
				}
				return _cachedParentPrefab;
			}
			private set
			{
				_cachedParentPrefab = value;
			}
		}

		/// <summary>
		/// This operator replaces Unity's, so comparing a Guid with null checks only the reference.
		/// The prefab-aware branch applies when both sides resolve to prefabs of the same asset,
		/// each with a non-empty PrefabGuid and a parent transform. Otherwise only Value decides.
		/// </summary>
		public static bool operator == (Guid a, Guid b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return false;

			if (a.PrefabOrParentPrefab != null && b.PrefabOrParentPrefab != null
				&& a.PrefabOrParentPrefab.AssetGuid == b.PrefabOrParentPrefab.AssetGuid
				&& !string.IsNullOrEmpty(a.PrefabOrParentPrefab.PrefabGuid) && !string.IsNullOrEmpty(b.PrefabOrParentPrefab.PrefabGuid)
				&& a.PrefabOrParentPrefab.transform.parent != null && b.PrefabOrParentPrefab.transform.parent != null
			)
			{
				// When both objects carry their own Prefab, only the prefabs' PrefabGuid decides
				// and Value is ignored.
				if (a.Prefab != null && b.Prefab != null)
				{
					return a.Prefab.PrefabGuid == b.Prefab.PrefabGuid;
				}
				else if (a.Value == b.Value && a.PrefabOrParentPrefab.PrefabGuid == b.PrefabOrParentPrefab.PrefabGuid)
				{
					return true;
				}
				return false;
			}

			return a.Value == b.Value;
		}

		public static bool operator != (Guid a, Guid b)
		{
			return !(a == b);
		}

		public static string NewGuid()
		{
			return System.Guid.NewGuid().ToString();
		}

		public static bool AreEqualHierarchy(Guid a, Guid b, Transform root)
		{
			if (ReferenceEquals(a, b))
				return true;

			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return false;

			if (a != b)
				return false;

			if (a.transform == root || b.transform == root)
				return true;

			// Walks both chains of IPrefab ancestors in step. A mismatch counts only when both
			// PrefabGuids are non-empty. The walk stops at root or when either chain ends, and
			// both of those count as equal.
			IPrefab prefab_a = GetParentPrefab(a.transform);
			IPrefab prefab_b = GetParentPrefab(b.transform);
			while (prefab_a != null && prefab_b != null)
			{
				if (prefab_a.Transform == root || prefab_b.Transform == root)
					break;

				if (prefab_a.PrefabGuid != prefab_b.PrefabGuid)
					if (!string.IsNullOrEmpty(prefab_a.PrefabGuid) && !string.IsNullOrEmpty(prefab_b.PrefabGuid))
						return false;

				prefab_a = GetParentPrefab(prefab_a.Transform);
				prefab_b = GetParentPrefab(prefab_b.Transform);
			}
			return true;
		}
		
		/// <summary>
		/// Starts at the parent, so an IPrefab on transform itself is skipped.
		/// </summary>
		private static IPrefab GetParentPrefab(Transform transform)
		{
			IPrefab parent = null;
			var p = transform.parent;
			while (p != null)
			{
				parent = p.GetComponent<IPrefab>();
				if (parent != null)
					return parent;
				p = p.parent;
			}
			return null;
		}

		public override string ToString()
		{
			return name + " (" + Value + ")";
		}
		
		public override bool Equals(object obj)
		{
			var other = obj as Guid;
			if (ReferenceEquals(other, null))
				return false;

			if (Prefab != null && other.Prefab != null)
				return Value == other.Value && Prefab.PrefabGuid == other.Prefab.PrefabGuid;

			return base.Equals(obj) && Value == other.Value;
		}

		public bool Equals(Guid guid)
		{
			if (Prefab != null && guid.Prefab != null)
				return Value == guid.Value && Prefab.PrefabGuid == guid.Prefab.PrefabGuid;

			return base.Equals(guid) && Value == guid.Value;
		}

		/// <summary>
		/// Hashes Value only, and both Equals overloads require Value to match.
		/// </summary>
		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
		
		public void OverrideGuid(string value)
		{
			if (Config.DEBUG_INFO && Config.VERBOSE)
				Console.LogFormat("Override guid {0} with {1}.", Value, value);
			Value = value;
		}
		
		public void CreateGuid()
		{
			_guid = NewGuid();
			
			if (Config.DEBUG_INFO && Config.VERBOSE)
				Console.LogFormat("Assigning new guid to {0}; {1}.", name, _guid);
		}

		/// <summary>
		/// Copies only the id and leaves the cached prefab state as it is.
		/// </summary>
		public void CopyFrom(Guid other)
		{
			Value = other.Value;
		}

		public void Cache()
		{
			_isCached = true;
			_prefab = GetComponent<Prefab>();
			_hasPrefab = _prefab != null;
		}

		private void OnEnable()
		{
			if (Application.isPlaying)
			{
				Destroy(this);
				return;
			}

			Config.SetHideFlags(this);
			Cache();

			// guard against multiple guid components
			var guids = GetComponents<Guid>();
			if (guids.Length > 1)
			{
				Debug.LogError("Manually adding a Guid component is not allowed to prevent corruption of prefabs.");

				// Keeps the first component that already has an id, or else the first one, and
				// destroys the rest from the end of the array.
				var used_guid = guids.FirstOrDefault(g => g != null && !string.IsNullOrEmpty(g._guid));
				if (used_guid == null)
					used_guid = guids.FirstOrDefault(g => g != null);

				for (int i = guids.Length-1; i > -1; i--)
				{
					if (!ReferenceEquals(guids[i], used_guid))
					{
						DestroyImmediate(guids[i], true);
					}
				}
			}
		}

		private Prefab GetParentPrefab()
		{
			var p = transform.parent;
			Prefab prefab = null;
			while (p != null)
			{
				prefab = p.GetComponent<Prefab>();
				if (prefab != null)
					return prefab;
				p = p.parent;
			}
			return null;
		}
	}
}
