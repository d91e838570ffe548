/*
 * Edit-mode marker component, excluded from prefabs by DontSaveInPrefab, that carries no data. It
 * removes itself in play mode, and when several are on one GameObject it keeps the first and
 * destroys the others.
 */
using UnityEngine;
using System.Linq;

namespace BrisaFen.Editor.Prefabs
{
	[ExecuteInEditMode]
	[DontSaveInPrefab]
	public class ModelModification : MonoBehaviour
	{
		private void OnEnable()
		{
			if (Application.isPlaying)
			{
				Destroy(this);
				return;
			}

			Config.SetHideFlags(this);

			// guard against multiple components
			var mod = GetComponents<ModelModification>();
			if (mod.Length > 1)
			{
				Debug.LogError("Adding multiple ModelModification components is not allowed.");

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
