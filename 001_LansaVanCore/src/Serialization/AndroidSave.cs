/*
 * Defines an abstract base for objects that write their state into an ObjectInfo, plus reflection
 * helpers for field lookup and primitive checks.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace LansaVan.Core.Serialization
{
    public abstract class ISaveable
    {
        /// <summary>
        /// Static, so one value is shared by every subclass; each parameterless construction resets
        /// it to 1.
        /// </summary>
        public static int SerialVersionId { get; set; }

        public abstract void GetObjectData(ObjectInfo info);

        public ISaveable()
        {
            SerialVersionId = 1;
        }
        /// <summary>
        /// Always throws, so subclasses need their own ObjectInfo constructor that does not chain
        /// here.
        /// </summary>
        public ISaveable(ObjectInfo info) { throw new NotImplementedException("Override this method in your storage"); }
    }

    public class ObjectInfoPlatform
    {
        public static System.Reflection.FieldInfo GetFieldInfo(object saveableObject, string fieldName)
        {
            // Only public instance fields are matched; non-public fields come back as null.
            return saveableObject.GetType().GetField(fieldName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        }
        
        public static bool IsPrimitive(object data)
        {
            // For example, int and bool give true, while string and decimal give false.
            return data.GetType().IsPrimitive;
        }
    }
}
