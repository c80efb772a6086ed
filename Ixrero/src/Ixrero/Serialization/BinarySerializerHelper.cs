/*
 * Finds binary serializer and deserializer methods supplied by plugin types in the DLLs of the
 * title folder, and exposes them as BinaryWriter and BinaryReader extension methods. The first
 * call for a type T builds the BinarySerializer<T> cache, which asks GetSerializer and
 * GetDeserializer for matching methods. Those in turn trigger a single lazy scan of every DLL for
 * public types with static GetSerializer(Type) and GetDeserializer(Type) methods that return
 * MethodInfo. Both methods must be found for T, or the cache's static initializer throws and T
 * cannot be used in either direction.
 */
namespace Ixrero.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using Microsoft.Xna.Framework.Storage;

    /// <summary>
    /// Provides serialization functions for binary data.
    /// </summary>
    public static class BinarySerializerHelper
    {
        #region Fields (Private) (1)
        private static IEnumerable<Pluggin> _SerializationPluggins;
        #endregion Fields
        #region Properties (Private) (1)
        private static IEnumerable<Pluggin> SerializationPluggins
        {
            get
            {
                // Two threads may both scan; CompareExchange keeps whichever list was stored first
                // and discards the other.
                if (_SerializationPluggins == null)
                {
                    List<Pluggin> p = new List<Pluggin>();
                    // Each DLL in the title location is loaded. A DLL that fails to load, and any
                    // type that fails inspection, is skipped without error.
                    foreach (FileInfo f in new DirectoryInfo(StorageContainer.TitleLocation).GetFiles("*.dll"))
                    {
                        try
                        {
                            Assembly a = Assembly.LoadFrom(f.FullName);
                            foreach (Type t in a.GetTypes())
                            {
                                try
                                {
                                    if (t.IsPublic)
                                    {
                                        Pluggin pl = new Pluggin();
                                        pl.GetSerializer = _GetPlugginMethod(t, "GetSerializer");
                                        pl.GetDeserializer = _GetPlugginMethod(t, "GetDeserializer");
                                        // A type counts as a plugin only when it offers both
                                        // lookup methods.
                                        if (pl.GetSerializer != null && pl.GetDeserializer != null)
                                        {
                                            p.Add(pl);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    System.Threading.Interlocked.CompareExchange(ref _SerializationPluggins, p, null);
                }
                return _SerializationPluggins;
            }
        }
        #endregion Properties
        #region Structs (1)
        private struct Pluggin
        {
            public Func<Type, MethodInfo> GetDeserializer;
            public Func<Type, MethodInfo> GetSerializer;
        }
        #endregion

        #region Functions (Statics) (5)

        // Private Members (3) 

        private static Func<Type, MethodInfo> _GetPlugginMethod(Type from, string methodName)
        {
            // If the type has overloads with this name, GetMethod throws AmbiguousMatchException
            // and the caller's catch skips the type.
            MethodInfo m = from.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            if (m != null && m.ReturnType == typeof(MethodInfo))
            {
                ParameterInfo[] p = m.GetParameters();
                if (p.Length == 1 && p[0].ParameterType == typeof(Type))
                {
                    // A null target gives an open delegate over the static method.
                    return Delegate.CreateDelegate(typeof(Func<Type, MethodInfo>), null, m) as Func<Type, MethodInfo>;
                }
            }
            return null;
        }

        internal static MethodInfo GetDeserializer(Type toDeserialize)
        {
            // Plugins are tried in scan order and the first acceptable method wins; a plugin that
            // throws is skipped.
            foreach (Pluggin pl in SerializationPluggins)
            {
                try
                {
                    MethodInfo m = pl.GetDeserializer(toDeserialize);
                    // The signature must be exactly T Method(BinaryReader), with the return type
                    // equal to the requested type.
                    if (m != null && m.ReturnType == toDeserialize)
                    {
                        ParameterInfo[] p = m.GetParameters();
                        if (p.Length == 1 &&
                            p[0].ParameterType == typeof(BinaryReader))
                        {
                            return m;
                        }
                    }
                }
                catch
                {
                }
            }
            // Thrown during BinarySerializer<T> static initialization, so callers see it wrapped
            // in a TypeInitializationException.
            throw new Exception(string.Format("No binary deserializer found for the type '{0}'", toDeserialize.Name));
        }

        internal static MethodInfo GetSerializer(Type toSerialize)
        {
            foreach (Pluggin pl in SerializationPluggins)
            {
                try
                {
                    MethodInfo m = pl.GetSerializer(toSerialize);
                    if (m != null && m.ReturnType == typeof(void))
                    {
                        ParameterInfo[] p = m.GetParameters();
                        // The signature must be exactly void Method(BinaryWriter, T). A serializer
                        // for a base type does not match a derived T.
                        if (p.Length == 2 &&
                            p[0].ParameterType == typeof(BinaryWriter) &&
                            p[1].ParameterType == toSerialize)
                        {
                            return m;
                        }
                    }
                }
                catch
                {
                }
            }
            throw new Exception(string.Format("No binary serializer found for the type '{0}'", toSerialize.Name));
        }

        // Public Members (2) 

        /// <summary>
        /// Serializes the specified object to the BinaryWriter.
        /// </summary>
        /// <typeparam name="T">The type to serialize.</typeparam>
        /// <param name="writer">The writer.</param>
        /// <param name="obj">The object to serialize .</param>
        public static void Serialize<T>(this BinaryWriter writer, T obj)
        {
            // T is the compile-time type, so an object held in a base-typed variable is written
            // with the base type's serializer.
            BinarySerializer<T>.Serialize(writer, obj);
        }

        /// <summary>
        /// Deserializes an object from the BinaryReader.
        /// </summary>
        /// <typeparam name="T">The type to deserialize.</typeparam>
        /// <param name="reader">The reader.</param>
        /// <returns>The deserialized object.</returns>
        public static T Deserialize<T>(this BinaryReader reader)
        {
            return BinarySerializer<T>.Deserialize(reader);
        }

        #endregion Functions
    }
}
