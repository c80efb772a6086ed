namespace Ixrero.Serialization
{
    using System;
    using System.IO;

    /// <summary>
    /// Provides a means of statically cacheing a serializer and deserializer for a specific type.
    /// </summary>
    /// <typeparam name="T">The type to cache the serializer and deserializer of.</typeparam>
    public class BinarySerializer<T>
    {
        #region Fields (Private) (2)

        /// <summary>
        /// The lookup runs once per closed type T. If no plugin matches, the exception surfaces as
        /// a TypeInitializationException on first use, and every later use of that T fails the same
        /// way. A null target requires the plugin method to be static.
        /// </summary>
        private static Action<BinaryWriter, T> _Serialize = Delegate.CreateDelegate(typeof(Action<BinaryWriter, T>), null, Ixrero.Serialization.BinarySerializerHelper.GetSerializer(typeof(T))) as Action<BinaryWriter, T>;
        private static Func<BinaryReader, T> _Deserialize = Delegate.CreateDelegate(typeof(Func<BinaryReader, T>), null, Ixrero.Serialization.BinarySerializerHelper.GetDeserializer(typeof(T))) as Func<BinaryReader, T>;

        #endregion Fields

        #region Properties (Statics) (2)
        /// <summary>
        /// Gets the serializer for this type.
        /// </summary>
        public static Action<BinaryWriter, T> Serialize
        {
            get { return _Serialize; }
        }

        /// <summary>
        /// Gets the deserializer for this type.
        /// </summary>
        public static Func<BinaryReader, T> Deserialize
        {
            get { return _Deserialize; }
        }
        #endregion Properties
    }
}
