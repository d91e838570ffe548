/*
 * Keeps a scene-wide singleton dictionary from a string key to arrays of INestedPrefab, stored on
 * a hidden GameObject. Unity does not serialize dictionaries, so OnBeforeSerialize flattens the
 * dictionary into parallel key and GameObject-list arrays, while OnAfterDeserialize only marks the
 * cache stale. The Instance getter finds or creates the singleton and then runs Deserialize once
 * to rebuild the dictionary from those arrays. Callers should therefore reach the cache through
 * Instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
    [ExecuteInEditMode]
    public class PrefabDatabaseCache : MonoBehaviour, ISerializationCallbackReceiver
    {
        private static PrefabDatabaseCache _instance;

        public static PrefabDatabaseCache Instance
        {
            get
            {
                // Lookup order is any loaded PrefabDatabaseCache, then a GameObject with the fixed
                // name below, then a new hidden GameObject with that same name.
                if(_instance == null)
                {
                    _instance = FindObjectOfType<PrefabDatabaseCache>();
                    
                    if(_instance == null)
                    {
                        var go = GameObject.Find("PrefabDatabaseCache.325c5b2a7434372429c2ca9d61dba58e");
                        
                        if(go != null)
                        {
                            _instance = go.GetComponent<PrefabDatabaseCache>();
                        }
                    }

                    if(_instance == null)
                    {
                        var instanceGo = new GameObject("PrefabDatabaseCache.325c5b2a7434372429c2ca9d61dba58e");
                        
                        if(instanceGo != null)
                        {
                            // HideAndDontSave keeps the holder out of the hierarchy and out of
                            // saved scenes.
                            instanceGo.hideFlags = HideFlags.HideAndDontSave;
                            _instance = instanceGo.AddComponent<PrefabDatabaseCache>();
                            if(Config.DEBUG_INFO) Console.Log("Created new cache", null);
                        }
                    }
                }

                // This check runs on every access, so a cache that Unity has just reloaded is
                // rebuilt the first time anyone reads Instance.
                if(_instance != null && !_instance.IsDeserialized)
                {
                    _instance.Deserialize();
                }
                
                return _instance;
            }
        }
        
        private Dictionary<string, INestedPrefab[]> _collection = new Dictionary<string, INestedPrefab[]>();

        public Dictionary<string, INestedPrefab[]> Collection { get { return _collection; } } 
        
        /// <summary>
        /// Backing field for serialization.
        /// </summary>
        [SerializeField] private string[] _serializedKeys = new string[0];
        
        /// <summary>
        /// Backing field for serialization.
        /// </summary>
        [SerializeField] private GameObjectList[] _serializedValues = new GameObjectList[0];
        
        private bool _isDeserialized;
        private bool IsDeserialized {get{return _isDeserialized;}}
        
        /// <summary>
        /// A wrapper class around an array of GameObjects, as serializing nested arrays is not supported.
        /// </summary>
        [System.Serializable]
        private class GameObjectList 
        {
            public GameObject[] GameObjects = new GameObject[0];
        }

        /// <summary>
        /// Resets the cache.
        /// </summary>
        public void Clear()
        {
            // Only the dictionary is cleared; the serialized arrays keep their contents.
            _collection.Clear();
        }

        public bool ContainsKey(string guid)
        {
            return _collection.ContainsKey(guid);
        }

        public bool Remove(string key)
        {
            return _collection.Remove(key);
        }
        
        public void Set(string key, INestedPrefab[] value)
        {
            _collection[key] = value;
        }
        
        public void OnAfterDeserialize()
        {
            // No component lookups happen here; the flag makes the next Instance read call
            // Deserialize.
            _isDeserialized = false;
        }

        public void OnBeforeSerialize()
        {
            // When the dictionary is empty, the previous arrays are left as they were rather than
            // overwritten.
            if(_collection.Count == 0) return;
            
            _serializedKeys = _collection.Keys.ToArray();
            // Keys and Values enumerate the same dictionary in matching order, so index i in both
            // arrays belongs together; null GameObjects are dropped from each list.
            _serializedValues = _collection.Values.Select(v => new GameObjectList
            {
                GameObjects = v.Select(n => n.GameObject).Where(g => g != null).ToArray()
            }).ToArray();
        }

        private void Deserialize()
        {
            // The flag is set before the loop, so an exception partway through does not cause a
            // retry on the next Instance read.
            _isDeserialized = true;
            for (int i = 0; i < _serializedKeys.Length; i++)
            {
                if(_serializedKeys[i] == null) continue;
                // Keys beyond the length of the value array are ignored; with three keys and two
                // lists, the third key is skipped.
                if(i >= _serializedValues.Length) break;
                if(_serializedValues[i] == null || _serializedValues[i].GameObjects == null) continue;

                // Each GameObject is mapped back to its INestedPrefab component, and objects
                // without one, or whose Object is null, are left out; dictionary entries under
                // other keys remain.
                _collection[_serializedKeys[i]] = _serializedValues[i].GameObjects
                    .Select(s => s == null ? null : s.GetComponent<INestedPrefab>())
                    .Where(n => n != null && n.Object != null)
                    .ToArray();
            }

            if(Config.DEBUG_INFO) Console.Log("Deserialized cache", null);
        }
    }
 }
