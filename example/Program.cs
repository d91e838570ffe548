// Plays the editor's part: builds a small scene, hands in what the editor would, and runs each
// job of both parts once.
using System.Collections.Generic;
using System.Text;
using BrisaFen.Editor;
using BrisaFen.Editor.Prefabs;
using LansaVan.Core.Network;
using LansaVan.Core.Serialization;
using UnityEngine;
using Console = BrisaFen.Console;

// -- LansaVanCore --

var manager = new CoroutineManager();
// Task a has two steps and task b has three.
manager.StartCoroutine(Task("a", 2));
manager.StartCoroutine(Task("b", 3));
// Each Update advances every started task by one step in start order, so the printed steps run a
// 1, b 1, a 2, b 2, b 3; a has no third step, so the third Update prints only b.
for (int i = 0; i < 3; i++)
    manager.Update();

var point = new Point { X = 3, Label = "start" };
var info = new ObjectInfo();
point.GetObjectData(info);
var copy = new Point(info);
Print("saveable " + point + ", rebuilt " + copy + ", version " + ISaveable.SerialVersionId);
// X is an int field, so this prints Int32 and primitive True; Point has no field Y, so
// GetFieldInfo gives null and "none" is printed.
Print("field X: " + ObjectInfoPlatform.GetFieldInfo(point, "X").FieldType.Name + ", primitive " + ObjectInfoPlatform.IsPrimitive(point.X)
    + "; field Y: " + (ObjectInfoPlatform.GetFieldInfo(point, "Y") == null ? "none" : "found"));

WebGLSaveable.Save("example.save", Encoding.UTF8.GetBytes("saved bytes"));
// Load returns the Base64 text of the saved bytes, so decoding gives back "saved bytes"; a name
// never saved gives null.
Print("browser save: " + Encoding.UTF8.GetString(System.Convert.FromBase64String(WebGLSaveable.Load("example.save")))
    + "; never saved: " + (WebGLSaveable.Load("never.saved") ?? "null"));

// -- BrisaFenEditor --

// The editor's asset database: asset roots by their asset guid.
var assets = new Dictionary<string, GameObject>();
// An asset guid that was never registered gives null.
Prefab.GetAssetForPrefab = guid => assets.TryGetValue(guid, out var asset) ? asset : null;

// The prefab asset: a door with a handle.
var assetDoor = new GameObject("Door");
var assetHandle = new GameObject("Handle");
assetHandle.transform.parent = assetDoor.transform;
var assetPrefab = assetDoor.AddComponent<Prefab>();
assetPrefab.CreateGuid();
assetPrefab.OverrideAsset("door-asset");
// Adding each object to the reference collection gives it a Guid component, which the scene
// objects copy below.
assetPrefab.ReferenceCollection.Add(assetDoor);
assetPrefab.ReferenceCollection.Add(assetHandle);
assets["door-asset"] = assetDoor;

// The scene: a house whose prefab root holds an instance of the door, carrying the asset's
// prefab guid and object guids as the editor copies them.
var house = new GameObject("House");
house.AddComponent<Prefab>().CreateGuid();
var door = new GameObject("Door");
door.transform.parent = house.transform;
var handle = new GameObject("Handle");
handle.transform.parent = door.transform;
var doorPrefab = door.AddComponent<Prefab>();
// CopyFrom gives the door the asset prefab's guid, which Guid.AreEqualHierarchy later compares on
// the way up to the house.
doorPrefab.CopyFrom(assetPrefab);
doorPrefab.OverrideAsset("door-asset");
var nested = door.AddComponent<NestedPrefab>();
door.AddComponent<Guid>().CopyFrom(assetDoor.GetComponent<Guid>());
handle.AddComponent<Guid>().CopyFrom(assetHandle.GetComponent<Guid>());

// BeginGroup is called before the indent changes, so EndGroup brings the earlier indent back.
Console.BeginGroup();
Console.Indent++;
// Each line of the message gets the added four spaces of indent.
Console.Log("logging, indented\nevery line");
Console.Log("dropped below the filter", Console.Priority.Low);
Config.Print();
Console.EndGroup();

var handleGuid = handle.GetComponent<Guid>();
// == compares guid values, and the handle's value was copied from the asset handle; giving the
// door another prefab guid would keep == true but make AreEqualHierarchy false.
Print("identity: handle == asset handle " + (handleGuid == assetHandle.GetComponent<Guid>())
    + ", equal hierarchy " + Guid.AreEqualHierarchy(handleGuid, assetHandle.GetComponent<Guid>(), house.transform));

// The door's Prefab was given the asset guid "door-asset", and that guid is registered in the
// assets dictionary above.
Print("nested prefab: asset " + nested.Asset.name + " (" + nested.AssetGuid + ")");

nested.ReferenceCollection.CopyRecursiveFrom(assetPrefab.ReferenceCollection);
// handleGuid holds the same value as the asset handle's guid, so it can be looked up in a
// collection copied from the asset.
Print("reference collection: " + nested.ReferenceCollection.Count + " objects, equals the asset's "
    + nested.ReferenceCollection.Equals(assetPrefab.ReferenceCollection) + ", handle found " + (nested.ReferenceCollection.GetObjectWithGuid(handleGuid) == handle));

var overrides = door.AddComponent<PrefabOverrides>();
// The path is the handle's guid value alone.
overrides.AddPrefabOverride(new[] { handleGuid.Value }, "Transform", "m_LocalPosition.x").SetValue(1.5f);
// The handle's Transform resolves, so one line is printed, with target.name giving "Handle" and
// the serialized path pointing at object 0, component 0, property 0.
overrides.ForEachProperty((target, o, path) => Print("override: " + target.name + " " + o.Path + " = " + o.FloatValue + " at " + path));

PrefabDatabaseCache.Instance.Set("door-asset", new INestedPrefab[] { nested });
// The snapshot taken here is what OnAfterDeserialize restores after Clear; an entry whose object
// had lost its NestedPrefab would not come back, so door-asset is restored while nested still
// exists.
PrefabDatabaseCache.Instance.OnBeforeSerialize();
PrefabDatabaseCache.Instance.Clear();
PrefabDatabaseCache.Instance.OnAfterDeserialize();
Print("prefab database cache: door-asset restored " + PrefabDatabaseCache.Instance.ContainsKey("door-asset"));

// GetContainer makes the container on the first call and returns that same one afterwards, so this
// prints True.
Print("coroutine container: " + CoroutineContainer.GetContainer().name + ", same after " + (CoroutineContainer.GetContainer() == CoroutineContainer.GetContainer()));

static void Print(string line)
{
    System.Console.WriteLine(line);
}

static IEnumerator<Status> Task(string name, int steps)
{
    for (int step = 1; step <= steps; step++)
    {
        Print("task " + name + " step " + step);
        // Each step before the last yields Running and the last yields Done, so Task("a", 2)
        // yields Running and then Done.
        yield return step < steps ? Status.Running : Status.Done;
    }
}

/// <summary>
/// A small saveable: hands over its two fields, and is rebuilt from them.
/// </summary>
class Point : ISaveable
{
    public int X;
    public string Label;

    public Point()
    {
    }

    /// <summary>
    /// GetValue gives null for a name never added, and unboxing that null to int throws, so info
    /// must come from GetObjectData.
    /// </summary>
    public Point(ObjectInfo info)
    {
        X = (int)info.GetValue("X");
        Label = (string)info.GetValue("Label");
    }

    public override void GetObjectData(ObjectInfo info)
    {
        info.AddValue("X", X);
        info.AddValue("Label", Label);
    }

    public override string ToString()
    {
        return "(" + X + ", " + Label + ")";
    }
}
