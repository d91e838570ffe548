/*
 * Checks Guid and the marker components: guid values are given, renewed, copied and compared by
 * value, enclosing prefab guids take part in == inside non-root instances and in
 * AreEqualHierarchy, and markers remove themselves in play mode or when a second one of a kind is
 * added.
 */
using BrisaFen.Editor.Prefabs;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GuidTests : SceneTest
    {
        [Fact]
        public void GuidsAreGivenRenewedCopiedAndComparedByValue()
        {
            var root = Create("Root");
            var child = Create("Child", root);
            // Adding child to the prefab's reference collection is what gives it the Guid
            // component read below.
            root.AddComponent<Prefab>().ReferenceCollection.Add(child);
            var guid = child.GetComponent<Guid>();
            var first = guid.Value;

            guid.CreateGuid();
            var other = Create("Other").AddComponent<Guid>();
            Assert.False(string.IsNullOrEmpty(first));
            Assert.NotEqual(first, guid.Value);
            // == compares guid values, not components: the two are different after CreateGuid,
            // equal after CopyFrom, and different again once OverrideGuid sets any string.
            Assert.True(guid != other);

            other.CopyFrom(guid);
            Assert.True(guid == other);

            other.OverrideGuid("overridden");
            Assert.Equal("overridden", other.Value);
            Assert.False(guid == other);
        }

        [Fact]
        public void EqualHierarchyNeedsTheSamePrefabGuidsUpToTheRoot()
        {
            var scene = BuildNestedScene();
            var handle = scene.Handle.GetComponent<Guid>();
            var asset_handle = scene.AssetHandle.GetComponent<Guid>();
            Assert.True(Guid.AreEqualHierarchy(handle, asset_handle, scene.House.transform));

            // A new prefab guid on the door leaves the handle guids equal under == but breaks
            // AreEqualHierarchy, which compares the prefab guids up to the house.
            scene.DoorPrefab.OverrideGuid("another instance");

            Assert.True(handle == asset_handle);
            Assert.False(Guid.AreEqualHierarchy(handle, asset_handle, scene.House.transform));
        }

        [Fact]
        public void InsideNonRootInstancesOfOneAssetThePrefabGuidCounts()
        {
            // The house prefab is the root, so each door is a non-root instance of "door-asset",
            // and its prefab guid counts in == for the handle below it: "instance 0" against
            // "instance 1" makes the handles differ, and the same guid makes them equal.
            var house = Create("House");
            house.AddComponent<Prefab>();
            var handles = new Guid[2];
            var doors = new Prefab[2];
            for (int i = 0; i < 2; i++)
            {
                var door = Create("Door", house);
                doors[i] = door.AddComponent<Prefab>();
                doors[i].OverrideAsset("door-asset");
                doors[i].OverrideGuid("instance " + i);
                handles[i] = Create("Handle", door).AddComponent<Guid>();
                handles[i].OverrideGuid("handle");
            }

            Assert.False(handles[0] == handles[1]);
            doors[1].OverrideGuid("instance 0");
            Assert.True(handles[0] == handles[1]);
        }

        [Fact]
        public void MarkersRemoveThemselvesInPlayMode()
        {
            var scene = BuildNestedScene();
            var played = Create("Played");
            // From here on every marker added in play mode removes itself at once.
            Application.isPlaying = true;

            played.AddComponent<Guid>();
            played.AddComponent<Prefab>();
            played.AddComponent<NestedPrefab>();
            played.AddComponent<ModelModification>();
            played.AddComponent<ModelComponentModification>();
            scene.Door.AddComponent<PrefabOverrides>();

            // Only the Transform is left on played, and the door keeps no PrefabOverrides.
            Assert.IsType<Transform>(Assert.Single(played.GetComponents<Component>()));
            Assert.Empty(scene.Door.GetComponents<PrefabOverrides>());
        }

        [Fact]
        public void ASecondMarkerOfAKindIsDestroyedKeepingTheFirst()
        {
            var scene = BuildNestedScene();
            var marked = Create("Marked");
            var guid = marked.AddComponent<Guid>();
            guid.CreateGuid();
            var prefab = marked.AddComponent<Prefab>();
            prefab.OverrideAsset("asset");
            var nested = marked.AddComponent<NestedPrefab>();
            var model = marked.AddComponent<ModelModification>();
            var model_components = marked.AddComponent<ModelComponentModification>();
            var overrides = scene.Door.AddComponent<PrefabOverrides>();
            var unset = Create("Unset");
            var unset_guid = unset.AddComponent<Guid>();

            // Each object already carries one marker of each kind, so every addition here is a
            // second one; the first is kept even for unset, whose Guid was never given a value.
            var log = CaptureLog(() =>
            {
                unset.AddComponent<Guid>();
                marked.AddComponent<Guid>();
                marked.AddComponent<Prefab>();
                marked.AddComponent<NestedPrefab>();
                marked.AddComponent<ModelModification>();
                marked.AddComponent<ModelComponentModification>();
                scene.Door.AddComponent<PrefabOverrides>();
            });

            Assert.Same(unset_guid, Assert.Single(unset.GetComponents<Guid>()));
            Assert.Same(guid, Assert.Single(marked.GetComponents<Guid>()));
            Assert.Same(prefab, Assert.Single(marked.GetComponents<Prefab>()));
            Assert.Same(nested, Assert.Single(marked.GetComponents<NestedPrefab>()));
            Assert.Same(model, Assert.Single(marked.GetComponents<ModelModification>()));
            Assert.Same(model_components, Assert.Single(marked.GetComponents<ModelComponentModification>()));
            Assert.Same(overrides, Assert.Single(scene.Door.GetComponents<PrefabOverrides>()));
            // The Guid additions are expected to log this error.
            Assert.Contains("Error: Manually adding a Guid component is not allowed", log);
        }
    }
}
