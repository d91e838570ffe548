/*
 * Checks the two editor singletons: the prefab database cache keeps its entries through a
 * serialize, clear and deserialize round trip and is found again after its object is destroyed,
 * and the coroutine container is made once, hidden, and replaced once destroyed.
 */
using BrisaFen.Editor;
using BrisaFen.Editor.Prefabs;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EditorSingletonTests : SceneTest
    {
        [Fact]
        public void CacheKeepsItsEntriesThroughSerializationLeavingOutObjectsWithoutNestedPrefab()
        {
            var cache = PrefabDatabaseCache.Instance;
            var kept = Create("Kept").AddComponent<NestedPrefab>();
            var lost = Create("Lost").AddComponent<NestedPrefab>();
            cache.Set("door", new INestedPrefab[] { kept, lost });
            cache.Set("window", new INestedPrefab[0]);

            Assert.Same(cache, PrefabDatabaseCache.Instance);
            Assert.Equal(HideFlags.HideAndDontSave, cache.gameObject.hideFlags);
            Assert.True(cache.Remove("window"));
            Assert.False(cache.ContainsKey("window"));
            // The snapshot is taken while lost still exists; destroying its NestedPrefab
            // afterwards shows that the restore drops entries whose object no longer carries one,
            // so only kept comes back.
            cache.OnBeforeSerialize();
            Object.DestroyImmediate(lost);
            cache.Clear();
            Assert.False(cache.ContainsKey("door"));
            cache.OnAfterDeserialize();
            Assert.Equal(new INestedPrefab[] { kept }, PrefabDatabaseCache.Instance.Collection["door"]);

            // Once the cache's object is gone, Instance picks up a PrefabDatabaseCache added to
            // another object.
            Object.DestroyImmediate(cache.gameObject);
            var found = Create("Found").AddComponent<PrefabDatabaseCache>();
            Assert.Same(found, PrefabDatabaseCache.Instance);
        }

        [Fact]
        public void GetContainerCreatesOneHiddenContainerAndReturnsItAfter()
        {
            var container = CoroutineContainer.GetContainer();

            Assert.Same(container, CoroutineContainer.GetContainer());
            Assert.Equal(HideFlags.HideInHierarchy | HideFlags.NotEditable | HideFlags.DontSave, container.gameObject.hideFlags);
            // Destroyed so that the next test does not get this container back from GetContainer.
            Object.DestroyImmediate(container.gameObject);
        }

        [Fact]
        public void ADestroyedContainerIsReplaced()
        {
            var container = CoroutineContainer.GetContainer();
            Object.DestroyImmediate(container.gameObject);

            var replacement = CoroutineContainer.GetContainer();

            // The stub Object compares equal to null once destroyed, so this checks that the
            // replacement is a live object.
            Assert.True(replacement != null);
            Assert.NotSame(container, replacement);
            Object.DestroyImmediate(replacement.gameObject);
        }
    }
}
