/*
 * Declares a GameObject collection tied to a Prefab, with membership editing, flat or recursive
 * copying from another collection, lookup by GUID, index or prefab parent, and LINQ-style
 * projection through Select.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
	public interface IReferenceCollection
	{
		Prefab Prefab { get; }

		int Count { get; }

		/// <summary>
		/// The cache flag and id are only read and written through these properties; the interface
		/// defines no rule for when they change.
		/// </summary>
		bool IsValidCached { get; set; }

		int CacheId { get; set; }

		bool Equals(IReferenceCollection other);

		void Add(GameObject key);

		void Add(GameObject key, bool keepGuid);

		void Remove(GameObject key);

		bool Contains(GameObject key);

		void Clean();

		void Clear();

		void CopyFrom(IReferenceCollection other);

		void CopyRecursiveFrom(IReferenceCollection other);

		GameObject GetObjectWithGuid(Guid guid);

		GameObject GetPrefabParentObject(GameObject key, GameObject asset);

		GameObject GetObjectAtIndex(int index);

		IEnumerable<TResult> Select<TResult>(Func<GameObject, TResult> selector);
	}
}
