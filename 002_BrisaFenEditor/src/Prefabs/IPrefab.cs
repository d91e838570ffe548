/*
 * Describes a prefab instance: its scene object and transform, source asset, three identifiers, a
 * reference collection and a settable connection flag.
 */
using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
	public interface IPrefab
	{
		Object Object { get; }
		Transform Transform { get; }
		GameObject GameObject { get; }
		IReferenceCollection ReferenceCollection { get; }
		bool IsConnected { get; set; }
		GameObject Asset { get; }
		string AssetGuid { get; }
		string PrefabGuid { get; }
		Guid ObjectGuid { get; }
	}
}
