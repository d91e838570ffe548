/*
 * Holds the prefab system's fixed switches, mainly which debug categories are logged, plus the
 * default hide flags. It also declares two marker attributes for component classes.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

namespace BrisaFen.Editor.Prefabs
{
	public static class Config
	{
		public static readonly bool STRICT = false;
		public static readonly bool RETHROW = false;

		public static readonly bool VERBOSE = false;

		public static readonly bool DEBUG_WARNING = false;
		public static readonly bool DEBUG_ERROR = true;
		public static readonly bool DEBUG_INFO = false;
		public static readonly bool DEBUG_EXCEPTION = true;

		public static readonly bool USE_HTML_TAGS = false;

		public static readonly bool APPLY_CHANGES_TO_ASSET = true;

		public static readonly bool PREVENT_RECURSIVE_REFERENCES = false;

		public static readonly bool DELAY_APPLY_CHANGES = true;

		public static readonly bool APPLY_OVERRIDES_TO_ASSET = true;

		public static readonly bool RELOAD_DISCONNECTED_PREFAB_INSTANCES = false;

		public static readonly bool DISCONNECT_PREFAB_INSTANCES = false;

		public static readonly bool USE_CUSTOM_LABELS = false;

		public static readonly bool USE_CUSTOM_CONNECT = false;

		/// <summary>
		/// Components apply these through SetHideFlags, which hides them from the Inspector and
		/// blocks editing.
		/// </summary>
		public static readonly HideFlags DEFAULT_HIDEFLAGS = HideFlags.HideInInspector | HideFlags.NotEditable;
		public static int POSTPROCESS_ORDER = 0;
		public static int POSTPROCESS_ORDER_MODEL = 1;



		/// <summary>
		/// Lists only part of the switches, one per line, for Print to log through Console.
		/// </summary>
		public static string ToString()
		{
			var string_builder = new System.Text.StringBuilder();
			string_builder.AppendLine("STRICT: " + STRICT);
			string_builder.AppendLine("RETHROW: " + RETHROW);
			string_builder.AppendLine("VERBOSE: " + VERBOSE);
			string_builder.AppendLine("DEBUG_INFO: " + DEBUG_INFO);
			string_builder.AppendLine("DEBUG_WARNING: " + DEBUG_WARNING);
			string_builder.AppendLine("DEBUG_ERROR: " + DEBUG_ERROR);
			string_builder.AppendLine("DEBUG_EXCEPTION: " + DEBUG_EXCEPTION);
			string_builder.AppendLine("USE_HTML_TAGS: " + USE_HTML_TAGS);
			string_builder.AppendLine("APPLY_CHANGES_TO_ASSET: " + APPLY_CHANGES_TO_ASSET);
			string_builder.AppendLine("DELAY_APPLY_CHANGES: " + DELAY_APPLY_CHANGES);
			return string_builder.ToString();
		}

		public static void Print()
		{
			// Uses the Log overload without a priority, so PriorityFilter does not drop it.
			Console.Log(ToString());
		}

		public static void SetHideFlags(Object o)
		{
			// The bitwise OR adds the default flags and keeps any flags already set on the object.
			o.hideFlags |= Config.DEFAULT_HIDEFLAGS;
		}
	}

	/// <summary>
	/// Marks a component class and is inherited by subclasses. ModelModification and
	/// ModelComponentModification carry it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class DontSaveInPrefab : Attribute
	{
		public DontSaveInPrefab() {}
	}

	/// <summary>
	/// Class-level marker with no members. Like DontSaveInPrefab, it allows one use per class and
	/// is inherited.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class SaveInParent : Attribute
	{
		public SaveInParent() {}
	}
}
