using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using MidBossClassic.Maps;
using MidBossClassic.Pc;

namespace MidBossClassic
{
    public class Save
    {
        // The database provider. All instances of Save will use this database
        // provider. There can only be one at a time right now. The provider
        // must not only be passed here, but also configured, with information
        // like the database file name, the database GUID, and the temp file
        // directory
        private static IDBProvider provider;

        // Called to initialize the database provider. Has to called before
        // a new instance is made.
        public static void InitProvider(IDBProvider provider)
        {
            Save.provider = provider;
        }

        // The file name. This just duplicates the file name of the current
        // database if this is thought of as a "save slot", but the game
        // currently omits the ".sqlite3" file extension in the file name
        public string File;

        // Is the database closed
        public bool Closed;

        // Database table instances. The name of each table instance should
        // literally be the name of the table to access, but you can omit the
        // table name if it's only one row accessed all the time.

        private IDBTable floors;
        private IDBTable player;

        // Takes in a file name to open, however, this file name will not have
        // the file extension. The Floors and Player tables must exist before
        // the Save object can be used.
        public Save(string file)
		{
			if (provider == null)
				throw new InvalidOperationException("Before creating a new Save " +
						"instance, pass a database provider to " +
						"Save.InitProvider");

			File = file;
			// A new instance starts closed and has no table references until Open or CreateTables
			// is called.
			Closed = true;
		}

        // Open a save file, by default creating all the table instances,
        // resulting in an error if any of the tables don't exist.
        public void Open(bool getTables)
        {
			provider.Open(File);

			if (getTables)
				GetTables();

            // This is only set after the provider opened the file and any table lookups succeeded,
            // so a failure above leaves Closed true.
            Closed = false;
        }

        // Close the current save file, resulting in all table instances
        // becoming stale.
        public void Close()
        {
			provider.Close();

            Closed = true;
        }

        // Populate all the table instances.
        public void GetTables()
		{
			floors = provider.GetTable("Floors");
			player = provider.GetTable("Player");
		}

		public void CreateTables()
		{
			floors = provider.CreateTable("Floors");
			player = provider.CreateTable("Player");

			// commit, because the player table will get overwritten
			// in SavePlayerAction anyway
			Begin();
				// Row 0 is the only player row. Inserting it now lets SavePlayer use Set, which
				// updates an existing row.
				player.Insert(0, "");
			Commit();
		}

        // Add a new floor.
        public void AddFloor(Level floor)
        {
            // The floor number is the row key. Insert is for a floor not yet stored, and
            // SaveFloor's Set is for one that already is.
            floors.Insert(floor.Number, Serialize(floor.SaveData));
        }

        // Save an existing floor.
        public void SaveFloor(Level floor)
        {
            floors.Set(floor.Number, Serialize(floor.SaveData));
        }

        // Save the player.
        public void SavePlayer(Player player)
        {
            this.player.Set(0, Serialize(player.SaveData));
        }

        // Begin a transaction. All changes are "temporary" until they're
        // committed using Commit.
        public void Begin()
        {
			provider.Begin();
        }

        // Atomically and permanently save all changes since beginning the
        // transaction.
        public void Commit()
        {
			provider.Commit();
        }

        // Retrieve the save data of a floor, as a dictionary.
        public Dictionary<string, object> GetFloorData(int floor)
        {
            return Deserialize(floors.GetValue(floor));
        }

        // Retrieve the save data of the player, as a dictionary.
        public Dictionary<string, object> GetPlayerData()
        {
            return Deserialize(player.GetValue(0));
        }

        // Takes a dictionary as input, and returns a base-64 serialized
        // representation of it. Supports a lot of useful types, to the point
        // where dictionaries don't have to contain all strings.
        public string Serialize(Dictionary<string, object> data)
        {
            // Strings are length-prefixed and written as ASCII. The reader uses BinaryReader's
            // default UTF-8, which decodes ASCII bytes the same way.
            using (BinaryWriter writer = new BinaryWriter(
                new MemoryStream(), Encoding.ASCII))
            {
                SerializeDict(data, writer);
                writer.Flush();

                byte[] bytes = ((MemoryStream)writer.BaseStream).ToArray();
                // The header is always exactly four characters, four spaces for plain data or
                // "GZIP" for compressed data, because Deserialize splits on a fixed width of 4.
                string encoding = new string(' ', 4);

                // Compression is chosen by a rough size estimate compared with the provider's
                // limit. For example, 1000 serialized bytes give 1000 * 3 / 2 = 1500, so they are
                // deflated only if the limit is below 1500.
                if (bytes.Length * 3 / 2 > provider.StringCompressionLimit)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        using (DeflateStream deflate = new DeflateStream(
                            stream, CompressionMode.Compress))
                        {
                            deflate.Write(bytes, 0, bytes.Length);
                            deflate.Flush();
                        }

                        // The deflate stream has to be disposed before this point so its final
                        // block is written. ToArray still works on a closed MemoryStream.
                        bytes = stream.ToArray();
                    }

                    // The data is raw deflate without gzip framing, so the reader has to use
                    // DeflateStream as well.
                    encoding = "GZIP";
                }

                string base64 = Convert.ToBase64String(bytes);
                return encoding + base64;
            }
        }

        private void SerializeDict(
            Dictionary<string, object> dict, BinaryWriter writer)
        {
            writer.Write((int)SerialType.Dict);
            writer.Write(dict.Count);
            foreach (var kvp in dict)
                SerializeKvp(kvp, writer);
        }

        private void SerializeIntDict(
            Dictionary<int, object> dict, BinaryWriter writer)
        {
            writer.Write((int)SerialType.IntDict);
            writer.Write(dict.Count);
            foreach (var kvp in dict)
            {
                // Int dictionary keys are written as a bare Int32 with no type tag, and
                // DeserializeIntDict reads them back the same way.
                writer.Write(kvp.Key);
                SerializeItem(kvp.Value, writer);
            }
        }

        private void SerializeList(List<object> list, BinaryWriter writer)
        {
            writer.Write((int)SerialType.List);
            writer.Write(list.Count);
            foreach (var item in list)
                SerializeItem(item, writer);
        }

        private void SerializeKvp(
            KeyValuePair<string, object> kvp, BinaryWriter writer)
        {
            // String dictionary keys are written without a type tag and always read back as
            // strings.
            writer.Write(kvp.Key);
            SerializeItem(kvp.Value, writer);
        }

        private void SerializeItem(object item, BinaryWriter writer)
        {
            // A null item fails every "is" test, so it only reaches the Null branch near the end.
            // Any non-null type not listed here throws.
            if (item is Dictionary<string, object>)
                SerializeDict((Dictionary<string, object>)item, writer);
            else if (item is List<object>)
                SerializeList((List<object>)item, writer);
            else if (item is Dictionary<int, object>)
                SerializeIntDict((Dictionary<int, object>)item, writer);
            else if (item is byte[])
            {
                writer.Write((int)SerialType.ByteData);
                writer.Write(((byte[])item).Length);
                writer.Write((byte[])item);
            }
            else if (item is byte)
            {
                writer.Write((int)SerialType.Byte);
                writer.Write((byte)item);
            }
            else if (item is sbyte)
            {
                writer.Write((int)SerialType.SByte);
                writer.Write((sbyte)item);
            }
            else if (item is short)
            {
                writer.Write((int)SerialType.Short);
                writer.Write((short)item);
            }
            else if (item is ushort)
            {
                writer.Write((int)SerialType.UShort);
                writer.Write((ushort)item);
            }
            else if (item is int)
            {
                writer.Write((int)SerialType.Int);
                writer.Write((int)item);
            }
            else if (item is uint)
            {
                writer.Write((int)SerialType.UInt);
                writer.Write((uint)item);
            }
            else if (item is long)
            {
                writer.Write((int)SerialType.Long);
                writer.Write((long)item);
            }
            else if (item is ulong)
            {
                writer.Write((int)SerialType.ULong);
                writer.Write((ulong)item);
            }
            else if (item is float)
            {
                writer.Write((int)SerialType.Float);
                writer.Write((float)item);
            }
            else if (item is double)
            {
                writer.Write((int)SerialType.Double);
                writer.Write((double)item);
            }
            else if (item is bool)
			{
                writer.Write((int)SerialType.Bool);
                writer.Write((bool)item);
            }
            else if (item is string)
            {
                writer.Write((int)SerialType.String);
                writer.Write((string)item);
            }
            else if (item == null)
                writer.Write((int)SerialType.Null);
            else
				throw new NotImplementedException("Unknown serializing field" +
						" type " + item.GetType().Name + ".");
        }

        // Takes a base-64 formatted string as input that was created by the
        // Serialize method, and a dictionary is returned with all the
        // serialized variables reconstructed.
        public Dictionary<string, object> Deserialize(string text)
        {
            // Text shorter than four characters throws here. That includes the empty placeholder
            // row CreateTables writes for the player, until SavePlayer has replaced it.
            string encoding = text.Substring(0, 4);
            byte[] bytes = Convert.FromBase64String(text.Substring(4));

            if (encoding == "GZIP")
            {
                byte[] buffer = new byte[4096];

                using (MemoryStream stream = new MemoryStream())
                {
                    using (MemoryStream compressed = new MemoryStream(bytes))
                    {
                        using (DeflateStream deflate = new DeflateStream(
                            compressed, CompressionMode.Decompress))
                        {
                            int floater;

                            // Copies the inflated data in 4096-byte chunks until Read returns 0,
                            // which marks the end of the deflate stream.
                            while ((floater = deflate.Read(
                                buffer, 0, buffer.Length)) > 0)
                            {
                                stream.Write(buffer, 0, floater);
                            }
                        }
                    }

                    stream.Flush();
                    bytes = stream.ToArray();
                }
            }

            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
            {
                // The top-level tag is read and discarded. This relies on Serialize always
                // starting with a dictionary.
                ReadType(reader);
                return DeserializeDict(reader);
            }
        }

        private SerialType ReadType(BinaryReader reader)
        {
            return (SerialType)reader.ReadInt32();
        }

        private Dictionary<string, object> DeserializeDict(BinaryReader reader)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                var kvp = DeserializeKvp(reader);
                // Each key is assigned through the indexer, so a repeated key in the data keeps
                // the last value instead of throwing.
                result[kvp.Key] = kvp.Value;
            }

            return result;
        }

        private Dictionary<int, object> DeserializeIntDict(BinaryReader reader)
        {
            Dictionary<int, object> result = new Dictionary<int, object>();

            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                int key = reader.ReadInt32();
                object value = DeserializeItem(reader);
                result[key] = value;
            }

            return result;
        }

        private List<object> DeserializeList(BinaryReader reader)
        {
            List<object> result = new List<object>();

            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                object item = DeserializeItem(reader);
                result.Add(item);
            }

            return result;
        }

        private KeyValuePair<string, object> DeserializeKvp(BinaryReader reader)
        {
            string key = reader.ReadString();
            return new KeyValuePair<string, object>(key, DeserializeItem(reader));
        }

        private object DeserializeItem(BinaryReader reader)
        {
            SerialType tag = ReadType(reader);

            switch (tag)
            {
                case SerialType.Byte:
                    return reader.ReadByte();
                case SerialType.SByte:
                    return reader.ReadSByte();
                case SerialType.Short:
                    return reader.ReadInt16();
                case SerialType.UShort:
                    return reader.ReadUInt16();
                case SerialType.Int:
                    return reader.ReadInt32();
                case SerialType.UInt:
                    return reader.ReadUInt32();
                case SerialType.Long:
                    return reader.ReadInt64();
                case SerialType.ULong:
                    return reader.ReadUInt64();
                case SerialType.Float:
                    return reader.ReadSingle();
                case SerialType.Double:
                    return reader.ReadDouble();
                case SerialType.Bool:
                    return reader.ReadBoolean();
                case SerialType.String:
                    return reader.ReadString();
                case SerialType.Null:
                    return null;
                case SerialType.Dict:
                    return DeserializeDict(reader);
                case SerialType.List:
                    return DeserializeList(reader);
                case SerialType.IntDict:
                    return DeserializeIntDict(reader);
                case SerialType.ByteData:
                    // The byte array is stored as an Int32 length followed by the raw bytes.
                    // ReadBytes returns fewer bytes if the stream ends early.
                    int count = reader.ReadInt32();
                    return reader.ReadBytes(count);
                default:
					throw new NotImplementedException("Unknown deserialization" +
							" type.");
            }
        }

        // The possible types that the serializer can serialize by default.
        public enum SerialType
        {
            /// <summary>
            /// These values are written to the save as Int32 tags, so their order is part of the
            /// file format. Reordering or inserting members changes what existing saves decode to.
            /// </summary>
            Byte,
            SByte,
            Short,
            UShort,
            Int,
            UInt,
            Long,
            ULong,
            Float,
            Double,
            Null,
            String,
            Dict,
            List,
            IntDict,
            Bool,
            ByteData
        };

        // Create a new save file, open and configure the whole save file,
        // create all the references, and return the Save object.
        public static Save CreateNew(string fileName)
        {
			if (provider == null)
				throw new InvalidOperationException("Before creating a new Save " +
						"instance, pass a database provider to " +
						"Save.InitProvider");

			provider.CreateNew(fileName);

			Save save = new Save(fileName);
			// Tables are not fetched here because they don't exist yet in a newly created file.
			// CreateTables creates them and fills the fields instead.
			save.Open(false);
			save.CreateTables();

			return save;
        }
    }
}
