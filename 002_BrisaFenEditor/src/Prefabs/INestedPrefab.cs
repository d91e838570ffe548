/*
 * Exposes read-only access to a nested prefab's source asset and its GUID, its scene objects,
 * owning prefab and references.
 */
using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
	public interface INestedPrefab
	{
		string AssetGuid { get; }
		Prefab Prefab { get; }
		GameObject Asset { get; }
		Object Object { get; }
		GameObject GameObject { get; }
		Transform Transform { get; }
		IReferenceCollection ReferenceCollection { get; }
	}
}
