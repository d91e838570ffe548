using UnityEngine;

namespace BrisaFen.Editor
{
	/// <summary>
	/// A MonoBehaviour class that will be instantiated into the editor scene to allow
	/// executing code on a Component in the editor.
	/// </summary>
	public sealed class CoroutineContainer : MonoBehaviour
	{
		/// <summary>
		/// Returns the component.
		/// </summary>
		/// <returns>The component.</returns>
		public static CoroutineContainer GetContainer()
		{
			// Unity's null check also counts a destroyed container as missing, so it is replaced.
			if (_container == null) {
				_container = FindObjectOfType<CoroutineContainer>();
				if (ReferenceEquals(_container, null)) {
					GameObject object_instance = new GameObject("CoroutineUtility");
					_container = object_instance.AddComponent<CoroutineContainer>();
					// Hidden, read-only and not saved, so the helper object never shows up in the
					// hierarchy or in saved scenes.
					object_instance.hideFlags = HideFlags.HideInHierarchy | HideFlags.NotEditable | HideFlags.DontSave;
				}
			}
			return _container;
		}

		/// <summary>
		/// The component.
		/// </summary>
		private static CoroutineContainer _container;
	}
}
