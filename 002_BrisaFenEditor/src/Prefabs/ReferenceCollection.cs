/*
 * Serializable list of GameObjects that belong to a Prefab, each identified by its Guid component.
 * Add gives a joining object a Guid, and also a fresh id unless told to keep it or the object
 * holds an INestedPrefab. Remove destroys that Guid by default. CopyFrom maps another collection
 * onto this prefab's hierarchy by matching Guid values. CopyRecursiveFrom then does the same for
 * each listed nested Prefab that has a counterpart in the other hierarchy, so Prefab must be set
 * before either is called.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace BrisaFen.Editor.Prefabs
{
	[Serializable]
	sealed class ReferenceCollection : IReferenceCollection
	{
		public Prefab Prefab
		{
			get
			{
				return _prefab;
			}
			set
			{
				_prefab = value;
			}
		}
		/// <summary>
		/// Not serialized, unlike _collection. CopyFrom and CopyRecursiveFrom read it.
		/// </summary>
		private Prefab _prefab;

		public int Count
		{
			get
			{
				return _collection.Count;
			}
		}

		public bool IsValidCached
		{
			get
			{
				return _isValidCached;
			}
			set
			{
				_isValidCached = value;
			}
		}

		public int CacheId
		{
			get
			{
				return _cacheId;
			}
			set
			{
				_cacheId = value;
			}
		}

		[SerializeField] private List<GameObject> _collection = new List<GameObject>();

		private int _cacheId = -1;
		private bool _isValidCached = true;

		/// <summary>
		/// Uses Guid's prefab-aware equality rather than comparing Value strings, skips destroyed
		/// entries and returns the first match.
		/// </summary>
		public GameObject GetObjectWithGuid(Guid guid)
		{
			for (int i = 0; i < _collection.Count; i++)
			{
				if (_collection[i] == null)
					continue;

				if (_collection[i].GetComponent<Guid>() == guid)
				{
					return _collection[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Cleans both lists first, so destroyed entries and duplicates do not affect the count.
		/// Then each entry here needs an entry in other with an equal Guid.
		/// </summary>
		public bool Equals(IReferenceCollection other)
		{
			if (ReferenceEquals(this, other)) return true;
			var o = other as ReferenceCollection;
			if (ReferenceEquals(o, null)) return false;

			Clean();
			o.Clean();

			if (_collection.Count != o._collection.Count)
				return false;

			foreach (var p in _collection)
			{
				var o_guid = p.GetComponent<Guid>();
				if (!o._collection.Any(c => c.GetComponent<Guid>() == o_guid))
					return false;
			}

			return true;
		}

		public override string ToString()
		{
			if (_collection == null)
				return string.Empty;

			return string.Join("\n", _collection.Select((g) =>
				g != null ? g.name + "(" + g.GetInstanceID() + ") [" + g.GetComponent<Guid>() + "]" : "null"
				).ToArray()
			);
		}

		/// <summary>
		/// Looks in asset's hierarchy, inactive objects included, for the object whose Guid Value
		/// equals gameObject's. The list itself is not consulted. Returns null when gameObject has
		/// no Guid or nothing matches.
		/// </summary>
		public GameObject GetPrefabParentObject(GameObject gameObject, GameObject asset)
		{
			GameObject value;
			if (this.TryGetValue(asset, gameObject, out value))
			{
				return value;
			}
			return null;
		}

		public bool Contains(GameObject key)
		{
			return _collection.Contains(key);
		}

		public IEnumerable<TResult> Select<TResult>(Func<GameObject, TResult> selector)
		{
			return _collection.Select(selector);
		}

		public void Clean()
		{
			_collection = _collection.Where(c => c != null).Distinct().ToList();
		}

		public void Clear()
		{
			_collection.Clear();
		}

		public void CopyFrom(IReferenceCollection other)
		{
			if (other == null)
				throw new ArgumentNullException("Other");

			if (Config.DEBUG_INFO && Config.VERBOSE)
				Console.LogFormat("Copy reference collection from {0} to {1}", other.Prefab.gameObject, this.Prefab.gameObject);
			Console.Indent++;

			// store all guid components to prevent multiple gets on gameObject.GetComponentsInchildren
			var prefab_guids = new List<Guid>();
			// Collected once, inactive children included, so each entry of other is matched
			// against this list instead of searching the hierarchy again.
			prefab_guids.AddRange(_prefab.GetComponentsInChildren<Guid>(true));

			// iterate over other collection to add objects
			for (int i = 0; i < other.Count; i++)
			{
				var g = other.GetObjectAtIndex(i);
				if (g == null)
					continue;
				var guid = g.GetComponent<Guid>();
				if (guid == null)
					continue;

				bool id_found = false;
				for (int j = 0; j < prefab_guids.Count; j++)
				{
					// Example: an entry of other whose Guid Value is "abc" adds this prefab's
					// descendant with Value "abc". Entries with no match are skipped, and existing
					// entries are kept.
					if (prefab_guids[j].Value == guid.Value)
					{
						if (!_collection.Contains(prefab_guids[j].gameObject))
							_collection.Add(prefab_guids[j].gameObject);
						// add the object in this collection
						id_found = true;
						break;
					}
				}
				if (!id_found)
				{
					if (Config.DEBUG_WARNING && Config.VERBOSE)
						Console.LogWarning("Child was not added: " + g.name + ". " + guid.Value + "\n" +
							string.Join("\n", prefab_guids.Select(c => { return "    " + c.gameObject.name + ", " + c.Value; }).ToArray()));
				}
			}
			Console.Indent--;
		}

		/// <summary>
		/// Copies the ref collection from other.
		/// </summary>
		public void CopyRecursiveFrom(IReferenceCollection other)
		{
			CopyFrom(other);

			foreach (var c in _collection)
			{
				if (c == null)
					continue;
				var prefab = c.GetComponent<Prefab>();
				if (prefab == null)
					continue;
				// Skips the collection's own Prefab so it does not recurse into itself.
				if (prefab == Prefab)
					continue;

				// get corresponding prefab from other
				var o_obj = GetPrefabParentObject(c, other.Prefab.gameObject);
				if (o_obj == null)
					continue;
				var o_prefab = o_obj.GetComponent<Prefab>();
				if (o_prefab == null)
					continue;

				prefab.ReferenceCollection.CopyRecursiveFrom(o_prefab.ReferenceCollection);
			}
		}

		/// <summary>
		/// Walks both hierarchies in step by child index, so other needs at least as many children
		/// at every level. Each object is added with keepGuid set so the copied id survives.
		/// </summary>
		private void CopyGuidFrom(Transform transform, Transform other)
		{
			var guid = transform.GetComponent<Guid>();
			var o_guid = other.GetComponent<Guid>();
			if (o_guid == null)
				throw new ArgumentNullException();

			if (guid == null)
				guid = transform.gameObject.AddComponent<Guid>();

			guid.CopyFrom(o_guid);

			if (guid.Prefab != null && o_guid.Prefab != null)
				guid.Prefab.CopyFrom(o_guid.Prefab);

			Add(transform.gameObject, true);

			for (int i = 0; i < transform.childCount; i++)
			{
				CopyGuidFrom(transform.GetChild(i), other.GetChild(i));
			}
		}

		/// <summary>
		/// No range check here; the list indexer throws for an index outside 0..Count-1.
		/// </summary>
		public GameObject GetObjectAtIndex(int index)
		{
			return _collection[index];
		}

		public void Remove(GameObject child)
		{
			Remove(child, true);
		}

		/// <summary>
		/// Objects not in the list are left alone, Guid included.
		/// </summary>
		public void Remove(GameObject child, bool destroyGuid)
		{
			// not part of this collection
			if (!_collection.Remove(child))
				return;

			if (destroyGuid)
			{
				var guid = child.GetComponent<Guid>();
				if (guid != null)
					UnityEngine.Object.DestroyImmediate(guid);
			}
		}

		public void Add(GameObject child)
		{
			Add(child, false);
		}

		/// <summary>
		/// Does nothing for an object already listed, so its Guid is left untouched.
		/// </summary>
		public void Add(GameObject child, bool keepGuid)
		{
			if (Contains(child))
				return;
			
			_collection.Add(child);

			var guid = child.GetComponent<Guid>();
			if (guid == null)
			{
				guid = child.AddComponent<Guid>();
				guid.CreateGuid();
			}
			else
			{
				if (!keepGuid && guid.GetComponent<INestedPrefab>() == null) // keep guid on nested prefabs
					guid.CreateGuid();
			}
		}

		/// <summary>
		/// Merges other's entries, then removes duplicates.
		/// </summary>
		private void Add(ReferenceCollection other)
		{
			_collection.AddRange(other._collection);
			_collection = _collection.Distinct().ToList();
		}

		private bool TryGetValue(GameObject asset, GameObject key, out GameObject parent)
		{
			parent = null;

			var guid = key.GetComponent<Guid>();
			if (guid == null)
				return false;

			var prefab_guid = asset.GetComponentsInChildren<Guid>(true);
			for (int i = 0; i < prefab_guid.Length; i++)
			{
				if (prefab_guid[i].Value == guid.Value)
				{
					parent = prefab_guid[i].gameObject;
					return true;
				}
			}
			return false;
		}
	}
}
