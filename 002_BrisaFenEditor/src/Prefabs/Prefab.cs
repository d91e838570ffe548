/*
 * Edit-mode component that tags a GameObject as a prefab instance, holding a prefab GUID, an asset
 * GUID and a reference collection that are serialized with the scene. The source asset is looked
 * up through the static GetAssetForPrefab delegate. Transform, GameObject and Guid component
 * lookups are cached until Cache is called. OnEnable removes the component during play, and in the
 * editor it trims extra Prefab components on one GameObject down to a single survivor.
 */
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
// ReSharper disable PossibleMultipleEnumeration

namespace BrisaFen.Editor.Prefabs
{
    [ExecuteInEditMode]
    public sealed class Prefab : MonoBehaviour, IPrefab
    {
        /// <summary>
        /// Hook that maps an asset GUID to its asset GameObject; while it is unassigned, Asset
        /// never reloads and returns whatever is already cached.
        /// </summary>
        public delegate GameObject GetAsset(string guid);

        public static GetAsset GetAssetForPrefab;

        [HideInInspector, SerializeField] private bool _isConnected = true;

        [HideInInspector, SerializeField] private string _guid;
        [HideInInspector, SerializeField] private ReferenceCollection _referenceCollection;

        [HideInInspector, SerializeField] private string _assetGuid;
        private GameObject _cachedAsset;
        private string _cachedAssetGuid;
        private Guid _cachedObjectGuid;
        private Transform _cachedTransform;
        private GameObject _cachedGameObject;
        private GameObject _cachedRoot;

        /// <summary>
        /// Shared by all Prefab instances and starts at int.MaxValue.
        /// </summary>
        private static int _postprocessPrefabGuidDepthLimit = int.MaxValue;
        public static int PostprocessPrefabGuidDepthLimit
        {
            get { return _postprocessPrefabGuidDepthLimit; }
            set { _postprocessPrefabGuidDepthLimit = value; }
        }
        public Object Object
        {
            get { return this; }
        }
        public IReferenceCollection ReferenceCollection
        {
            get
            {
                // Creates the collection on first use and re-links its Prefab back-reference
                // whenever that link is null, so callers always get a collection that points at
                // this component.
                if(_referenceCollection == null)
                {
                    _referenceCollection = new ReferenceCollection();
                    _referenceCollection.Prefab = this;
                }
                else if(_referenceCollection.Prefab == null)
                {
                    _referenceCollection.Prefab = this;
                }

                return _referenceCollection;
            }
        }

        public bool IsConnected
        {
            // When Config.USE_CUSTOM_CONNECT is off this always reports true, even though the
            // setter still stores the flag.
            get { return !Config.USE_CUSTOM_CONNECT || _isConnected; }
            set
            {
                if (value != _isConnected)
                {
                    _isConnected = value;
                }
            }
        }

        public GameObject Asset
        {
            get
            {
                // Reloads when nothing is cached, when AssetGuid has changed since the last load,
                // or when the cached object has gained a parent and so is no longer a root.
                if(_cachedAsset == null || AssetGuid != _cachedAssetGuid || _cachedAsset.transform.parent != null)
                {
                    if(GetAssetForPrefab != null)
                    {
                        _cachedAsset = GetAssetForPrefab(AssetGuid);
                        _cachedAssetGuid = AssetGuid;
                    }
                }
                return _cachedAsset;
            }
        }
        
        public string AssetGuid { get { return _assetGuid; } }

        public string PrefabGuid { get { return _guid; } }

        public Guid ObjectGuid
        {
            get
            {
                // The this != null check uses Unity's overloaded equality, so a destroyed
                // component does not call GetComponent.
                if (_cachedObjectGuid == null && this != null)
                {
                     _cachedObjectGuid = GetComponent<Guid>();
                }
                return _cachedObjectGuid;
            }
        }

        public Transform Transform
        {
            get
            {
                if (_cachedTransform == null && this != null) _cachedTransform = transform;
                return _cachedTransform;
            }
        }

        public GameObject GameObject
        {
            get
            {
                if (_cachedGameObject == null && this != null) _cachedGameObject = gameObject;
                return _cachedGameObject;
            }
        }
        
        public void OverrideAsset(string assetGuid)
        {
            _assetGuid = assetGuid;
            // Clearing both cache fields makes the next Asset read call GetAssetForPrefab for the
            // new GUID.
            _cachedAsset = null;
            _cachedAssetGuid = string.Empty;
        }
        
        public void CreateGuid()
        {
            _guid = Guid.NewGuid();
            if(Config.DEBUG_INFO) Console.Log("Created new GUID for prefab: " + _guid, null);
        }

        public void CopyFrom(Prefab other)
        {
            // Only the prefab GUID is copied; the asset GUID and references stay as they were.
            _guid = other.PrefabGuid;
        }

        public void OverrideGuid(string value)
        {
            _guid = value;
        }

        public void ResetGuid()
        {
            _guid = string.Empty;
        }
        
        /// <summary>
        /// Drops the cached GameObject, Transform, Guid and asset so that each getter looks them up
        /// again on its next access.
        /// </summary>
        public void Cache() 
        {
            _cachedGameObject = null;
            _cachedTransform = null;
            _cachedObjectGuid = null;
            _cachedAsset = null;
        }

        void OnEnable()
        {
            // In play mode the component destroys itself, so it only persists in the editor.
            if (Application.isPlaying)
            {
                Destroy(this);
                return;
            }

            Config.SetHideFlags(this);
            
            var components = GetComponents<Prefab>();
            
            if(components.Length > 1)
            {
                Debug.LogError("Manually adding a Prefab component is not allowed to prevent corruption of prefabs.");
                
                // Prefers a component that already has an asset GUID and falls back to the first
                // non-null one; with three components where only the second has an asset GUID, the
                // first and third are destroyed.
                var main = components.FirstOrDefault(p => p != null && !string.IsNullOrEmpty(p._assetGuid));
                
                if(main == null)
                {
                    main = components.FirstOrDefault(p => p != null);
                }
                
                for(int i = components.Length - 1; i > -1; i--)
                {
                    if(components[i] != main)
                    {
                        // Passing true lets DestroyImmediate remove the component even when it
                        // belongs to an asset.
                        DestroyImmediate(components[i], true);
                    }
                }
            }
        }
    }
}
