/*
 * Base class for the tests. Create records each object it makes, BuildNestedScene wires an asset
 * prefab and a scene copy that share guids, and CaptureLog returns console output. xUnit creates a
 * new instance per test and calls Dispose after it, which also clears static state.
 */
using System.Collections.Generic;
using System.IO;
using BrisaFen.Editor.Prefabs;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Plays the editor around each test: the objects a test makes leave the static scene after
    /// it, and edit mode comes back.
    /// </summary>
    public abstract class SceneTest : System.IDisposable
    {
        /// <summary>
        /// Holds every object made through Create, so that Dispose can destroy all of them.
        /// </summary>
        private readonly List<GameObject> _objects = new List<GameObject>();

        protected GameObject Create(string name, GameObject parent = null)
        {
            var game_object = new GameObject(name);
            if (parent != null)
                game_object.transform.parent = parent.transform;
            _objects.Add(game_object);
            return game_object;
        }

        /// <summary>
        /// A prefab asset (Door with a Handle) and a scene whose prefab root (House) holds an
        /// instance of it, carrying the asset's prefab guid and object guids.
        /// </summary>
        protected NestedScene BuildNestedScene()
        {
            var scene = new NestedScene();
            scene.AssetDoor = Create("Door");
            scene.AssetHandle = Create("Handle", scene.AssetDoor);
            scene.AssetPrefab = scene.AssetDoor.AddComponent<Prefab>();
            scene.AssetPrefab.CreateGuid();
            scene.AssetPrefab.OverrideAsset("door-asset");
            scene.AssetPrefab.ReferenceCollection.Add(scene.AssetDoor);
            scene.AssetPrefab.ReferenceCollection.Add(scene.AssetHandle);

            scene.House = Create("House");
            scene.House.AddComponent<Prefab>().CreateGuid();
            scene.Door = Create("Door", scene.House);
            scene.Handle = Create("Handle", scene.Door);
            scene.DoorPrefab = scene.Door.AddComponent<Prefab>();
            // The scene door takes the asset's prefab guid and the same asset guid. Door and
            // Handle are left out of its collection so each test can add them itself.
            scene.DoorPrefab.CopyFrom(scene.AssetPrefab);
            scene.DoorPrefab.OverrideAsset("door-asset");
            scene.Nested = scene.Door.AddComponent<NestedPrefab>();
            // The scene objects copy the asset objects' guid values, so guid matching pairs Door
            // with AssetDoor and Handle with AssetHandle.
            scene.Door.AddComponent<Guid>().CopyFrom(scene.AssetDoor.GetComponent<Guid>());
            scene.Handle.AddComponent<Guid>().CopyFrom(scene.AssetHandle.GetComponent<Guid>());
            return scene;
        }

        protected static string CaptureLog(System.Action action)
        {
            var previous = System.Console.Out;
            var writer = new StringWriter();
            System.Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                // The console is restored in finally, so a throwing action still leaves the
                // original writer in place. Whatever was written before the throw is lost, since
                // the exception skips the return.
                System.Console.SetOut(previous);
            }
            return writer.ToString();
        }

        public void Dispose()
        {
            foreach (var game_object in _objects)
                Object.DestroyImmediate(game_object);
            Application.isPlaying = false;
            // Static hooks are reset here because they outlive the test instance. A stubbed asset
            // lookup or a leftover indent would otherwise change the next test.
            Prefab.GetAssetForPrefab = null;
            BrisaFen.Console.Indent = 0;
        }

        protected class NestedScene
        {
            public GameObject AssetDoor;
            public GameObject AssetHandle;
            public Prefab AssetPrefab;
            public GameObject House;
            public GameObject Door;
            public GameObject Handle;
            public Prefab DoorPrefab;
            public NestedPrefab Nested;
        }
    }
}
