/*
 * Serializable record of one overridden property, identified by a path string, with one backing
 * field for each supported value type. Each SetValue overload writes only the field that matches
 * its argument's static type, and the other fields keep whatever they held. No field marks which
 * one is in use, so readers must pick the getter that matches the property at Path. Unity
 * serializes all the fields, so every typed value is saved alongside the path.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BrisaFen.Editor.Prefabs
{
    [Serializable]
    public class PrefabOverride
    {
        /// <summary>
        /// The property path this override applies to; the constructor sets it and nothing else in
        /// this class changes it.
        /// </summary>
        public string Path { get { return _path; } }

        [SerializeField] private string _path;

        //=================================================================================================
        // -- by type --
        //=================================================================================================
        
        #region Value Types: AnimationCurve, Boolean
        
        public AnimationCurve AnimationCurveValue { get { return _animationCurveValue; } }
        public bool BooleanValue { get { return _booleanValue; } }

        [SerializeField] private AnimationCurve _animationCurveValue;
        [SerializeField] private bool _booleanValue;

        #endregion
        
        #region Value Types: Bounds, Color, Double
        
        public Bounds BoundsValue { get { return _boundsValue; } }
        public Color ColorValue { get { return _colorValue; } }
        public double DoubleValue { get { return _doubleValue; } }

        [SerializeField] private Bounds _boundsValue;
        [SerializeField] private Color _colorValue;
        [SerializeField] private double _doubleValue;
        
        #endregion
        
        #region Value Types: Float, Int, Long
        
        public float FloatValue { get { return _floatValue; } }
        public int IntValue { get { return _intValue; } }
        public long LongValue { get { return _longValue; } }

        [SerializeField] private float _floatValue;
        [SerializeField] private int _intValue;
        [SerializeField] private long _longValue;
        
        #endregion
        
        #region Value Types: ObjectReference, Quaternion, Rect
        
        /// <summary>
        /// Holds any UnityEngine.Object, so component, asset and GameObject references all land in
        /// this field through SetValue(Object).
        /// </summary>
        public Object ObjectReferenceValue { get { return _objectReferenceValue; } }
        public Quaternion QuaternionValue { get { return _quaternionValue; } }
        public Rect RectValue { get { return _rectValue; } }

        [SerializeField] private Object _objectReferenceValue;
        [SerializeField] private Quaternion _quaternionValue;
        [SerializeField] private Rect _rectValue;
        
        #endregion
        
        #region Value Types: String, Vector2
        
        public string StringValue { get { return _stringValue; } }
        public Vector2 Vector2Value { get { return _vector2Value; } }

        /// <summary>
        /// A string argument goes to SetValue(string), not SetValue(Object), because string is not
        /// a UnityEngine.Object.
        /// </summary>
        [SerializeField] private string _stringValue;
        [SerializeField] private Vector2 _vector2Value;
        
        #endregion
        
        #region Value Types: Vector3, Vector4
        
        public Vector3 Vector3Value { get { return _vector3Value; } }
        public Vector4 Vector4Value { get { return _vector4Value; } }

        [SerializeField] private Vector3 _vector3Value;
        [SerializeField] private Vector4 _vector4Value;
        
        #endregion

        //=================================================================================================
        // -- functions --
        //=================================================================================================

        public PrefabOverride(string path)
        {
            // Only the path is set; every value field starts at its type's default until a
            // SetValue call.
            _path = path;
        }

        public void SetValue(AnimationCurve value)
        {
            _animationCurveValue = value;
        }

        public void SetValue(bool value)
        {
            _booleanValue = value;
        }

        public void SetValue(Bounds value)
        {
            _boundsValue = value;
        }

        public void SetValue(Color value)
        {
            _colorValue = value;
        }

        /// <summary>
        /// A double argument such as 1.5 lands here, not in FloatValue, which needs 1.5f.
        /// </summary>
        public void SetValue(double value)
        {
            _doubleValue = value;
        }

        /// <summary>
        /// The overload is chosen by the argument's compile-time type, so SetValue(3) writes
        /// IntValue and leaves FloatValue at 0, while SetValue(3f) writes FloatValue.
        /// </summary>
        public void SetValue(float value)
        {
            _floatValue = value;
        }

        public void SetValue(int value)
        {
            _intValue = value;
        }

        /// <summary>
        /// A long literal such as 3L reaches this overload, but an int variable would go to
        /// SetValue(int) instead.
        /// </summary>
        public void SetValue(long value)
        {
            _longValue = value;
        }

        public void SetValue(Object value)
        {
            _objectReferenceValue = value;
        }

        /// <summary>
        /// Quaternion and Vector4 are distinct types, so each has its own field even though both
        /// hold four numbers.
        /// </summary>
        public void SetValue(Quaternion value)
        {
            _quaternionValue = value;
        }

        public void SetValue(Rect value)
        {
            _rectValue = value;
        }

        public void SetValue(string value)
        {
            _stringValue = value;
        }

        public void SetValue(Vector2 value)
        {
            _vector2Value = value;
        }

        public void SetValue(Vector3 value)
        {
            _vector3Value = value;
        }

        public void SetValue(Vector4 value)
        {
            _vector4Value = value;
        }
    }
}
