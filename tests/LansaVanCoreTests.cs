/*
 * Checks the LansaVanCore pieces without a scene: the coroutine manager's stepping order,
 * rebuilding a saveable from its ObjectInfo, field lookup through ObjectInfoPlatform, and the
 * browser save kept as Base64 text. The assembly attribute below runs the test classes one at a
 * time, because the other classes share the stubs' static scene list and the static
 * Application.isPlaying.
 */
using System.Collections.Generic;
using System.Text;
using LansaVan.Core.Network;
using LansaVan.Core.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class LansaVanCoreTests
    {
        private class Saved : ISaveable
        {
            public int Count;
            public string Label;

            public Saved()
            {
            }

            /// <summary>
            /// The names read here must match those GetObjectData adds, or GetValue gives null and
            /// the int cast throws.
            /// </summary>
            public Saved(ObjectInfo info)
            {
                Count = (int)info.GetValue("Count");
                Label = (string)info.GetValue("Label");
            }

            /// <summary>
            /// Reaches the ISaveable constructor that takes an ObjectInfo, which the last tests
            /// expect to throw NotImplementedException.
            /// </summary>
            public Saved(ObjectInfo info, bool useBase) : base(info)
            {
            }

            public override void GetObjectData(ObjectInfo info)
            {
                info.AddValue("Count", Count);
                info.AddValue("Label", Label);
            }
        }

        /// <summary>
        /// Yields Running on both steps and never Done, so this test covers only the step order.
        /// </summary>
        private static IEnumerator<Status> Task(List<string> steps, string name)
        {
            for (int i = 1; i <= 2; i++)
            {
                steps.Add(name + i);
                yield return Status.Running;
            }
        }

        [Fact]
        public void CoroutineManagerAdvancesEveryTaskOneStepInStartOrder()
        {
            var steps = new List<string>();
            var manager = new CoroutineManager();
            manager.StartCoroutine(Task(steps, "a"));
            manager.StartCoroutine(Task(steps, "b"));

            // Each Update advances every task by exactly one step, in the order the tasks were
            // started.
            manager.Update();
            Assert.Equal(new[] { "a1", "b1" }, steps);
            manager.Update();
            Assert.Equal(new[] { "a1", "b1", "a2", "b2" }, steps);
        }

        [Fact]
        public void SaveableIsRebuiltFromItsObjectInfoAndItsFieldsAreFound()
        {
            var saved = new Saved { Count = 4, Label = "four" };
            var info = new ObjectInfo();
            saved.GetObjectData(info);
            ISaveable.SerialVersionId = 7;

            var copy = new Saved(info);

            Assert.Equal(4, copy.Count);
            Assert.Equal("four", copy.Label);
            Assert.Equal(1, ISaveable.SerialVersionId);
            // GetFieldInfo returns the field itself, so its type and its value on saved can both
            // be read.
            Assert.Equal(typeof(int), ObjectInfoPlatform.GetFieldInfo(saved, "Count").FieldType);
            Assert.Equal(4, ObjectInfoPlatform.GetFieldInfo(saved, "Count").GetValue(saved));
            // An int counts as primitive and a string does not.
            Assert.True(ObjectInfoPlatform.IsPrimitive(copy.Count));
            Assert.False(ObjectInfoPlatform.IsPrimitive(copy.Label));
        }

        [Fact]
        public void GetFieldInfoGivesNullForANameThatIsNotAField()
        {
            // GetObjectData is a method, not a field, so the lookup gives null.
            Assert.Null(ObjectInfoPlatform.GetFieldInfo(new Saved(), "GetObjectData"));
        }

        [Fact]
        public void BaseSaveableConstructorFromObjectInfoThrows()
        {
            Assert.Throws<System.NotImplementedException>(() => new Saved(new ObjectInfo(), true));
        }

        [Fact]
        public void BrowserSaveKeepsTheBytesAsBase64Text()
        {
            var bytes = Encoding.UTF8.GetBytes("level 3");

            WebGLSaveable.Save("tests.browser", bytes);

            // Load gives back the Base64 text of the saved bytes, not the bytes themselves.
            Assert.Equal(bytes, System.Convert.FromBase64String(WebGLSaveable.Load("tests.browser")));
        }

        [Fact]
        public void BrowserLoadOfANameNeverSavedGivesNull()
        {
            Assert.Null(WebGLSaveable.Load("tests.never.saved"));
        }
    }
}
