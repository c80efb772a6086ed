namespace SerializerGenerator
{
    public sealed class GeneratedBinarySerializers
    {
        // Create a serializer for the type Thrust.Source.ThrustsHighscore
        // Type "Thrust.Source.ThrustsHighscore" was registered via RegisterNeeded
        public static void Serialize_Thrust_Source_ThrustsHighscore(System.IO.BinaryWriter writer, Thrust.Source.ThrustsHighscore value)
        {
            // Serializer for:  "Thrust.Source.ThrustsHighscore.Score"
            global::SerializerGenerator.GeneratedBinarySerializers.Serialize_System_Single(writer, value.Score);
            // Serializer for:  "Ixrero.Highscore.When"
            global::SerializerGenerator.GeneratedBinarySerializers.Serialize_System_DateTime(writer, ((Ixrero.Highscore)value).When);
            // Serializer for:  "Ixrero.Highscore.Name"
            global::SerializerGenerator.GeneratedBinarySerializers.Serialize_System_String(writer, ((Ixrero.Highscore)value).Name);
        }
        // Create a deserializer for the type "Thrust.Source.ThrustsHighscore" ("Thrust.Source.ThrustsHighscore" was registered via RegisterNeeded)
        public static Thrust.Source.ThrustsHighscore Deserialize_Thrust_Source_ThrustsHighscore(System.IO.BinaryReader reader)
        {
            // Fields must be read in the same order Serialize_Thrust_Source_ThrustsHighscore
            // writes them (Score, When, Name), since the stream carries no field names.
            Thrust.Source.ThrustsHighscore serializeOutput = new Thrust.Source.ThrustsHighscore();
            // Deserializer for: "Thrust.Source.ThrustsHighscore.Score"
            serializeOutput.Score = global::SerializerGenerator.GeneratedBinarySerializers.Deserialize_System_Single(reader);
            // Deserializer for: "Ixrero.Highscore.When"
            ((Ixrero.Highscore)serializeOutput).When = global::SerializerGenerator.GeneratedBinarySerializers.Deserialize_System_DateTime(reader);
            // Deserializer for: "Ixrero.Highscore.Name"
            ((Ixrero.Highscore)serializeOutput).Name = global::SerializerGenerator.GeneratedBinarySerializers.Deserialize_System_String(reader);
            // Output
            return serializeOutput;
        }
        // Create a serializer for the type "System.Single"
        // Type "System.Single" was registered via RegisterNeeded
        public static void Serialize_System_Single(System.IO.BinaryWriter writer, float value)
        {
            // Always 4 bytes; Deserialize_System_Single must read exactly these.
            writer.Write(value);
        }
        // Create a deserializer for the type "System.Single" ("System.Single" was registered via RegisterNeeded)
        public static float Deserialize_System_Single(System.IO.BinaryReader reader)
        {
            return reader.ReadSingle();
        }
        // Create a serializer for the type "System.DateTime"
        // Type "System.DateTime" was registered via RegisterNeeded
        public static void Serialize_System_DateTime(System.IO.BinaryWriter writer, System.DateTime value)
        {
            // Only Ticks are written, so DateTime.Kind is not stored and a value read back always
            // has Kind Unspecified.
            writer.Write(value.Ticks);
        }
        // Create a deserializer for the type "System.DateTime" ("System.DateTime" was registered via RegisterNeeded)
        public static System.DateTime Deserialize_System_DateTime(System.IO.BinaryReader reader)
        {
            return new System.DateTime(reader.ReadInt64());
        }
        // Create a serializer for the type "System.String"
        // Type "System.String" was registered via RegisterNeeded
        public static void Serialize_System_String(System.IO.BinaryWriter writer, string value)
        {
            // A flag byte comes before the string so that null and an empty string stay distinct
            // when read back; Deserialize_System_String reads this flag first.
            writer.Write((bool)(value == null));
            if (value == null)
            {
                return;
            }
            // Written with a length prefix, so the reader must use the same encoding as this
            // writer.
            writer.Write(value);
        }
        // Create a deserializer for the type "System.String" ("System.String" was registered via RegisterNeeded)
        public static string Deserialize_System_String(System.IO.BinaryReader reader)
        {
            // True means the writer stored null and wrote no string data after the flag.
            if (reader.ReadBoolean())
            {
                return null;
            }
            return reader.ReadString();
        }
        static string GetSerializeFuncName(System.Type type)
        {
            // For example, System.Single gives "Serialize_System_Single", which must match a
            // generated method name exactly.
            return "Serialize_" + type.FullName.Replace('.', '_');
        }
        static string GetDeserializeFuncName(System.Type type)
        {
            return "Deserialize_" + type.FullName.Replace('.', '_');
        }
        //---------------------------------------------------------------------
        // Accessor functions to get get serializers and deserializers.
        //---------------------------------------------------------------------
        public static System.Reflection.MethodInfo GetSerializer(System.Type toSerialize)
        {
            // Returns null when no public static method has the derived name.
            return typeof(GeneratedBinarySerializers).GetMethod(GetSerializeFuncName(toSerialize), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
        }
        public static System.Reflection.MethodInfo GetDeserializer(System.Type toSerialize)
        {
            return typeof(GeneratedBinarySerializers).GetMethod(GetDeserializeFuncName(toSerialize), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
        }
    }
}
