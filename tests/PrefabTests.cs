/*
 * Tests the prefab components on objects built with SceneTest.Create. Prefab carries a prefab
 * guid, an asset lookup and a reference collection. NestedPrefab reads these from a Prefab on its
 * own object. ModelComponentModification holds a set of components. The reference collection adds,
 * removes, finds by guid, copies and compares. The base class's Dispose resets the static asset
 * hook and destroys the objects after each test.
 */
using BrisaFen.Editor.Prefabs;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PrefabTests : SceneTest
    {
        [Fact]
        public void PrefabResolvesItsAssetAndNestedPrefabHandsItOn()
        {
            var asset = Create("Asset");
            // The static hook is stubbed so only "asset-guid" resolves to an object; any other
            // guid gives null. Dispose sets it back to null so the stub does not reach later
            // tests.
            Prefab.GetAssetForPrefab = guid => guid == "asset-guid" ? asset : null;
            var instance = Create("Instance");
            var prefab = instance.AddComponent<Prefab>();
            var nested = instance.AddComponent<NestedPrefab>();
            var other = Create("Other").AddComponent<Prefab>();

            // CreateGuid gives the prefab a non-empty guid and OverrideAsset points it at the
            // stubbed asset. CopyFrom then carries that prefab guid over to the second Prefab.
            prefab.CreateGuid();
            prefab.OverrideAsset("asset-guid");
            other.CopyFrom(prefab);

            Assert.False(string.IsNullOrEmpty(prefab.PrefabGuid));
            Assert.Equal(prefab.PrefabGuid, other.PrefabGuid);
            // The NestedPrefab has no setup of its own. Its asset, asset guid and collection are
            // expected to come from the Prefab on the same object.
            Assert.Same(asset, nested.Asset);
            Assert.Equal("asset-guid", nested.AssetGuid);
            Assert.Same(prefab.ReferenceCollection, nested.ReferenceCollection);
            Assert.Equal(Config.DEFAULT_HIDEFLAGS, prefab.hideFlags);
            other.ResetGuid();
            Assert.Equal(string.Empty, other.PrefabGuid);
        }

        [Fact]
        public void NestedPrefabWithoutAPrefabHasNoAssetGuidNorCollection()
        {
            var nested = Create("Nested").AddComponent<NestedPrefab>();

            // With no Prefab beside it, AssetGuid is expected to be the empty string rather than
            // null, while the collection and asset are null.
            Assert.Equal(string.Empty, nested.AssetGuid);
            Assert.Null(nested.ReferenceCollection);
            Assert.Null(nested.Asset);
        }

        [Fact]
        public void ModelComponentModificationKeepsEachComponentOnce()
        {
            var model = Create("Model");
            var modification = model.AddComponent<ModelComponentModification>();

            modification.AddComponent(model.transform);
            modification.AddComponent(model.transform);
            // The Count assertion below expects 1 even after this write into Components. The two
            // AddComponent calls with the same transform are expected to leave one entry.
            modification.Components[0] = null;

            Assert.Equal(1, modification.Count);
            Assert.True(modification.Contains(model.transform));
            Assert.True(modification.RemoveComponent(model.transform));
            // A second removal of the same component reports false.
            Assert.False(modification.RemoveComponent(model.transform));
            modification.AddComponent(modification);
            modification.Clear();
            Assert.Equal(0, modification.Count);
        }

        [Fact]
        public void ReferenceCollectionAddsRemovesAndFindsObjectsByGuid()
        {
            var root = Create("Root");
            var child = Create("Child", root);
            var collection = root.AddComponent<Prefab>().ReferenceCollection;

            collection.Add(root);
            collection.Add(child);
            // Add is expected to have attached a Guid component to the child, so it is read only
            // after the Add.
            var guid = child.GetComponent<Guid>();

            Assert.Equal(2, collection.Count);
            Assert.True(collection.Contains(child));
            Assert.Same(child, collection.GetObjectWithGuid(guid));
            // Each entry prints on its own line as name(instance id) [name (guid value)]. For
            // instance id 42 and guid "g1" the text ends with "\nChild(42) [Child (g1)]".
            Assert.EndsWith("\nChild(" + child.GetInstanceID() + ") [Child (" + guid.Value + ")]", collection.ToString());
            collection.Remove(child);
            Assert.False(collection.Contains(child));
            // Remove also takes the Guid component off the object, not only the entry.
            Assert.Empty(child.GetComponents<Guid>());
        }

        [Fact]
        public void AddRenewsAnExistingGuidUnlessKeptOrOnANestedPrefab()
        {
            var collection = Create("Root").AddComponent<Prefab>().ReferenceCollection;
            var renewed = Create("Renewed").AddComponent<Guid>();
            var kept = Create("Kept").AddComponent<Guid>();
            var nested = Create("Nested");
            nested.AddComponent<NestedPrefab>();
            var nested_guid = nested.AddComponent<Guid>();
            renewed.OverrideGuid("renewed");
            kept.OverrideGuid("kept");
            nested_guid.OverrideGuid("nested");

            // A plain object has its existing guid replaced. Passing true keeps it, and an object
            // carrying a NestedPrefab keeps it without the flag.
            collection.Add(renewed.gameObject);
            collection.Add(kept.gameObject, true);
            collection.Add(nested);

            Assert.NotEqual("renewed", renewed.Value);
            Assert.Equal("kept", kept.Value);
            Assert.Equal("nested", nested_guid.Value);
        }

        [Fact]
        public void CopyRecursiveFromMatchesByGuidValueDownThroughNestedPrefabs()
        {
            var scene = BuildNestedScene();
            var asset_knob = Create("Knob", scene.AssetHandle);
            var asset_handle_prefab = scene.AssetHandle.AddComponent<Prefab>();
            asset_handle_prefab.ReferenceCollection.Add(asset_knob);
            // This object exists only under the asset door, so the copy below has no scene object
            // with its guid to match.
            scene.AssetPrefab.ReferenceCollection.Add(Create("Unmatched", scene.AssetDoor));
            var handle_prefab = scene.Handle.AddComponent<Prefab>();
            var knob = Create("Knob", scene.Handle);
            // The scene knob gets the asset knob's guid value, so it pairs with the asset knob
            // inside the handle's own prefab.
            knob.AddComponent<Guid>().CopyFrom(asset_knob.GetComponent<Guid>());

            // Nested shares DoorPrefab's collection. The copy fills it with Door and Handle, skips
            // the unmatched object, and goes down into the Prefab on Handle to add the knob.
            scene.Nested.ReferenceCollection.CopyRecursiveFrom(scene.AssetPrefab.ReferenceCollection);

            Assert.Equal(2, scene.DoorPrefab.ReferenceCollection.Count);
            Assert.True(scene.DoorPrefab.ReferenceCollection.Contains(scene.Handle));
            Assert.True(handle_prefab.ReferenceCollection.Contains(knob));
            Assert.Equal(1, handle_prefab.ReferenceCollection.Count);
        }

        [Fact]
        public void EqualsComparesCollectionsByGuidInAnyOrder()
        {
            var scene = BuildNestedScene();
            var collection = scene.DoorPrefab.ReferenceCollection;
            // Door and Handle go in the reverse of the asset's order, and the collections are
            // still expected to be equal.
            collection.Add(scene.Handle, true);
            collection.Add(scene.Door, true);

            Assert.True(collection.Equals(scene.AssetPrefab.ReferenceCollection));
            scene.AssetPrefab.ReferenceCollection.Remove(scene.AssetHandle);
            Assert.False(collection.Equals(scene.AssetPrefab.ReferenceCollection));
        }

        [Fact]
        public void CopyFromNullThrows()
        {
            var collection = Create("Root").AddComponent<Prefab>().ReferenceCollection;

            Assert.Throws<System.ArgumentNullException>(() => collection.CopyFrom(null));
        }
    }
}
