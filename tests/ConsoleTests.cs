/*
 * Checks the BrisaFen console by what it writes to the log: every line of a message is indented, a
 * group brings the earlier indent back, the indent is clamped, messages below the priority filter
 * are dropped, and Config keeps hide flags that are already set and prints its flags.
 */
using BrisaFen.Editor.Prefabs;
using UnityEngine;
using Xunit;
using Console = BrisaFen.Console;

namespace Tests
{
    public class ConsoleTests : SceneTest
    {
        [Fact]
        public void LogIndentsEveryLineAndEndGroupBringsTheIndentBack()
        {
            // The indent is set to 1 before the group opens, so the last assertion can show that
            // EndGroup brings back 1 and not 2.
            Console.Indent = 1;
            var log = CaptureLog(() =>
            {
                Console.BeginGroup();
                Console.Indent = 2;
                Console.Log("a\nb");
                Console.LogWarningFormat("{0} left", 3);
                Console.EndGroup();
                Console.LogError("c");
                Console.LogException(new System.InvalidOperationException("broken"));
            });

            // Indent 2 gives eight spaces before each line of "a\nb", so one level is four spaces;
            // the Warning: and Error: prefixes come before the indent.
            Assert.Contains("        a\n        b\n", log);
            Assert.Contains("Warning:         3 left", log);
            // After EndGroup the indent is 1 again, so the error gets four spaces.
            Assert.Contains("Error:     c", log);
            Assert.Contains("broken", log);
            Assert.Equal(1, Console.Indent);
        }

        [Fact]
        public void IndentIsClampedAndPriorityOverloadsDropWhatIsBelowTheFilter()
        {
            // 12 is clamped to 10, and 10 levels give 40 spaces; -1 is clamped to 0 below.
            Console.Indent = 12;
            Assert.Equal(10, Console.Indent);
            Assert.StartsWith(new string(' ', 40) + "x", CaptureLog(() => Console.Log("x")));
            Console.Indent = -1;
            Assert.Equal(0, Console.Indent);

            var log = CaptureLog(() =>
            {
                Console.Log("low", Console.Priority.Low);
                Console.LogWarning("medium", Console.Priority.Medium);
                Console.LogError("high", Console.Priority.High);
            });

            // Low and Medium are both below the filter, so only the High error is written.
            Assert.DoesNotContain("low", log);
            Assert.DoesNotContain("medium", log);
            Assert.Contains("Error: high", log);
        }

        [Fact]
        public void ConfigPrintListsTheFlagsAndSetHideFlagsKeepsThoseSet()
        {
            var marked = Create("Marked");
            marked.hideFlags = HideFlags.DontSave;

            Config.SetHideFlags(marked);

            // SetHideFlags adds the default flags to DontSave instead of replacing it.
            Assert.Equal(HideFlags.DontSave | Config.DEFAULT_HIDEFLAGS, marked.hideFlags);
            Assert.Contains("STRICT: False\nRETHROW: False", CaptureLog(Config.Print));
        }
    }
}
