/*
 * Static logging front end over Unity's Debug class that prefixes every line of a message with
 * four spaces per indent level, so nested operations read as a tree in the console. The level
 * comes from Indent and from the BeginGroup/EndGroup stack. The Priority overloads drop messages
 * below PriorityFilter before logging.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;

namespace BrisaFen
{	
	public static class Console
	{
		/// <summary>
		/// Any message with a lower priority will not be logged.
		/// </summary>
		public static readonly Priority PriorityFilter = Priority.High;
		public enum Priority
		{
			Low = 0,
			Medium = 1,
			High = 2,
		}

		/// <summary>
		/// Current indent level. The Indent setter clamps it to 0..10 and rebuilds _indent, so at
		/// most 40 spaces are added.
		/// </summary>
		private static int _indentCount = 0;
		public static int Indent
		{
			get
			{
				return _indentCount;
			}
			set
			{
				_indentCount = Mathf.Clamp(value, 0, 10);
				_indent = GetIndent();
			}
		}
		/// <summary>
		/// Until Indent is first set this is null, and string concatenation treats it as empty, so
		/// nothing is indented.
		/// </summary>
		private static string _indent;

		private static Stack<int> _groupStack = new Stack<int>();

		public static void BeginGroup()
		{
			_groupStack.Push(_indentCount);
		}

		/// <summary>
		/// Restores the level saved by the matching BeginGroup, which undoes any Indent changes
		/// made inside the group. Each call needs an earlier BeginGroup, since popping an empty
		/// stack throws.
		/// </summary>
		public static void EndGroup()
		{
			Indent = _groupStack.Pop();
		}

		public static void Log(object message, Object context = null)
		{
			Debug.Log(IndentMultiLine(message) + "\n", context);
		}

		/// <summary>
		/// With PriorityFilter at High, Low and Medium messages are dropped and only High reaches
		/// Log.
		/// </summary>
		public static void Log(object message, Priority priority)
		{
			if (priority < PriorityFilter)
				return;

			Log(message);
		}

		public static void LogFormat(string message, params object[] args)
		{
			Debug.LogFormat(IndentMultiLine(message) + "\n", args);
		}

		public static void LogWarning(object message, Object context = null)
		{
			Debug.LogWarning(IndentMultiLine(message) + "\n", context);
		}

		public static void LogWarning(object message, Priority priority)
		{
			if (priority < PriorityFilter)
				return;

			LogWarning(message);
		}

		public static void LogWarningFormat(string message, params object[] args)
		{
			Debug.LogWarningFormat(IndentMultiLine(message) + "\n", args);
		}

		public static void LogError(object message, Object context = null)
		{
			Debug.LogError(IndentMultiLine(message) + "\n", context);
		}

		public static void LogError(object message, Priority priority)
		{
			if (priority < PriorityFilter)
				return;

			LogError(message);
		}

		public static void LogErrorFormat(string message, params object[] args)
		{
			Debug.LogErrorFormat(IndentMultiLine(message) + "\n", args);
		}

		public static void LogException(System.Exception e, Object context = null)
		{
			Debug.LogException(e, context);
		}

		/// <summary>
		/// Example: at level 1 the message "a\nb" becomes four spaces and "a", then a newline, then
		/// four spaces and "b".
		/// </summary>
		private static string IndentMultiLine(object message)
		{
			return (_indent+message).Replace("\n", "\n"+_indent);
		}

		private static string GetIndent()
		{
			var string_builder = new StringBuilder();
			for (int i = 0; i < _indentCount*4; i++)
				string_builder.Append(" ");
			return string_builder.ToString();
		}
	}
}
