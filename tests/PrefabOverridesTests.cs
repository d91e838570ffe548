/*
 * Checks the override store kept on a nested prefab. Overrides are keyed by an object path of guid
 * values, then by a component name, then by a property path. The tests cover lookup, the
 * serialized paths built from the stored indices, visiting on resolved targets, moving and
 * cleaning entries, and which objects may keep the component. Most tests build the nested scene
 * and add PrefabOverrides to its door.
 */
using System.Collections.Generic;
using BrisaFen.Editor.Prefabs;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PrefabOverridesTests : SceneTest
    {
        /// <summary>
        /// A one-element path holding the target's guid value; Clean also uses it to build the new
        /// path of a relinked object.
        /// </summary>
        private static string[] PathOf(GameObject target)
        {
            return new[] { target.GetComponent<Guid>().Value };
        }

        [Fact]
        public void OverridesAreStoredLookedUpAndVisitedOnTheirTargets()
        {
            var scene = BuildNestedScene();
            var overrides = scene.Door.AddComponent<PrefabOverrides>();
            var path = PathOf(scene.Handle);

            overrides.AddPrefabOverride(path, "Transform", "m_LocalPosition.x").SetValue(1.5f);
            overrides.AddPrefabOverride(path, "Transform", "m_LocalPosition.y");
            overrides.AddPrefabOverride(path, "GameObject", "m_IsActive").SetValue(true);
            // Two of these entries can't be resolved: the handle has no Light, and no object
            // carries the guid "gone".
            overrides.AddPrefabOverride(path, "Light", "m_Intensity");
            overrides.AddPrefabOverride(new[] { "gone" }, "Transform", "m_LocalPosition.x");
            overrides.SetComponentIsExpanded(path, "Transform", false);
            // Works on "gone" because an override there already gave it an entry.
            overrides.SetObjectIsExpanded(new[] { "gone" }, false);

            // Adding the same object, component and property again returns the entry that is
            // already stored instead of a duplicate.
            Assert.Same(overrides.GetPrefabOverride(path, "Transform", "m_LocalPosition.x"), overrides.AddPrefabOverride(path, "Transform", "m_LocalPosition.x"));
            Assert.Equal(1.5f, overrides.GetPrefabOverride(path, "Transform", "m_LocalPosition.x").FloatValue);
            // Components are listed in the order of their first override.
            Assert.Equal(new[] { "Transform", "GameObject", "Light" }, overrides.GetComponents(path));
            Assert.Equal(2, overrides.GetProperties(path, "Transform").Length);
            // A component with no overrides gives null, not an empty array.
            Assert.Null(overrides.GetProperties(path, "Camera"));
            // Each component is followed by its properties on lines indented four spaces, with no
            // newline at the end.
            Assert.Equal("Transform\n    m_LocalPosition.x\n    m_LocalPosition.y\nGameObject\n    m_IsActive\nLight\n    m_Intensity", overrides.GetObjectOverrides(path));
            // The serialized path uses the stored indices: object 0, component 1, since GameObject
            // was added second, and property 0.
            Assert.Equal("_overrideObjects.Array.data[0]._overrideComponents.Array.data[1]._overrideProperties.Array.data[0]", overrides.GetSerializedPrefabOverride(path, "GameObject", "m_IsActive"));
            // A property with no override gives an empty string, not null.
            Assert.Equal(string.Empty, overrides.GetSerializedPrefabOverride(path, "GameObject", "m_Layer"));
            Assert.False(overrides.GetComponentIsExpanded(path, "Transform"));
            // Expanded is the default, so only the flags that were set to false read false.
            Assert.True(overrides.GetObjectIsExpanded(path));
            Assert.False(overrides.GetObjectIsExpanded(new[] { "gone" }));
            Assert.Same(scene.Handle, PrefabOverrides.GetObjectAtPath(overrides, path));

            var visits = new List<string>();
            // The callback gets the resolved target: the GameObject itself for a GameObject
            // override, the Transform component for a Transform one.
            var skipped = overrides.ForEachProperty((target, o, serialized) => visits.Add(target.GetType().Name + " " + o.Path + " " + serialized));

            // The return value is the count of overrides not visited: the Light one and the one
            // under "gone".
            Assert.Equal(2, skipped);
            // The GameObject override is expected first although it was added after the Transform
            // ones, while each serialized path keeps its stored indices.
            Assert.Equal(new[]
            {
                "GameObject m_IsActive _overrideObjects.Array.data[0]._overrideComponents.Array.data[1]._overrideProperties.Array.data[0]",
                "Transform m_LocalPosition.x _overrideObjects.Array.data[0]._overrideComponents.Array.data[0]._overrideProperties.Array.data[0]",
                "Transform m_LocalPosition.y _overrideObjects.Array.data[0]._overrideComponents.Array.data[0]._overrideProperties.Array.data[1]",
            }, visits);
        }

        [Fact]
        public void SetObjectMovesAnEntryToANewPathAndHierarchy()
        {
            var scene = BuildNestedScene();
            var overrides = scene.Door.AddComponent<PrefabOverrides>();
            overrides.AddPrefabOverride(new[] { "old" }, "Transform", "m_LocalPosition.x");

            Assert.True(overrides.SetObject(new[] { "old" }, PathOf(scene.Handle)));
            Assert.True(overrides.SetObjectHierarchy(PathOf(scene.Handle), "Handle", 0));
            // "old" no longer exists once it has been moved, so a second move reports false.
            Assert.False(overrides.SetObject(new[] { "old" }, new[] { "other" }));
            Assert.Equal(new[] { PathOf(scene.Handle) }, overrides.GetObjects());
            Assert.Equal(new[] { "Handle" }, overrides.GetObjectHierarchies());
            Assert.Equal(new[] { 0 }, overrides.GetObjectIndices());
        }

        [Fact]
        public void RemovingTheLastOverrideOfAComponentOrObjectRemovesItsEntry()
        {
            var scene = BuildNestedScene();
            var overrides = scene.Door.AddComponent<PrefabOverrides>();
            var path = PathOf(scene.Handle);
            overrides.AddPrefabOverride(path, "Transform", "m_LocalPosition.x");
            overrides.AddPrefabOverride(path, "Transform", "m_LocalPosition.y");
            overrides.AddPrefabOverride(path, "GameObject", "m_IsActive");

            // Removing a component's last property removes the component entry, and removing an
            // object's last component removes the object entry, so Count reaches 0 and
            // GetComponents gives null.
            overrides.RemovePrefabOverride(path, "Transform", "m_LocalPosition.x");
            Assert.Single(overrides.GetProperties(path, "Transform"));
            overrides.RemovePrefabOverride(path, "Transform", "m_LocalPosition.y");
            Assert.Equal(new[] { "GameObject" }, overrides.GetComponents(path));
            overrides.RemovePrefabOverride(path, "GameObject", "m_IsActive");
            Assert.Equal(0, overrides.Count);
            Assert.Null(overrides.GetComponents(path));
        }

        [Fact]
        public void CleanRelinksByHierarchyPathAndDropsWhatIsGone()
        {
            var scene = BuildNestedScene();
            // Knob and a second Handle are added under the door, so a name alone does not identify
            // one object; the recorded name "Handle" with index 1 is expected to find
            // second_handle.
            Create("Knob", scene.Door);
            var second_handle = Create("Handle", scene.Door);
            second_handle.AddComponent<Guid>().CreateGuid();
            var overrides = scene.Door.AddComponent<PrefabOverrides>();
            overrides.AddPrefabOverride(new[] { "lost" }, "Transform", "m_LocalPosition.x");
            overrides.AddPrefabOverride(new[] { "lost" }, "Light", "m_Intensity");
            overrides.SetObjectHierarchy(new[] { "lost" }, "Handle", 1);
            overrides.AddPrefabOverride(new[] { "gone" }, "Transform", "m_LocalPosition.x");

            // "lost" is relinked and re-keyed under PathOf(second_handle), while "gone" has no
            // hierarchy to follow. The two overrides removed are the one under "gone" and the
            // Light one, since the relinked handle has no Light.
            var removed = overrides.Clean(PathOf);

            Assert.Equal(2, removed);
            Assert.Equal(new[] { PathOf(second_handle) }, overrides.GetObjects());
            Assert.Equal(new[] { "Transform" }, overrides.GetComponents(PathOf(second_handle)));
        }

        [Fact]
        public void OverridesOnlyStayOnANestedPrefabBelowAPrefab()
        {
            var scene = BuildNestedScene();
            var plain_child = Create("Plain", scene.House);
            var prefab_child = Create("Prefab", scene.House);
            prefab_child.AddComponent<Prefab>();
            var loose = Create("Loose");
            var loose_nested = Create("LooseNested", loose);
            loose_nested.AddComponent<Prefab>();
            loose_nested.AddComponent<NestedPrefab>();

            var log = CaptureLog(() =>
            {
                // The house is the root prefab, the plain child has no prefab, the prefab child is
                // not nested, and loose_nested sits under no prefab, so each addition is removed
                // with a warning.
                foreach (var target in new[] { scene.House, plain_child, prefab_child, loose_nested })
                    target.AddComponent<PrefabOverrides>();
            });

            Assert.Empty(scene.House.GetComponentsInChildren<PrefabOverrides>(true));
            Assert.Empty(loose.GetComponentsInChildren<PrefabOverrides>(true));
            Assert.Contains("Warning: PrefabOverrides can only be added to a nested prefab", log);
            // The door, a nested prefab below the house prefab, keeps its PrefabOverrides.
            scene.Door.AddComponent<PrefabOverrides>();
            Assert.Single(scene.Door.GetComponents<PrefabOverrides>());
        }
    }
}
