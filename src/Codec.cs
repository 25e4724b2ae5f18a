/*
 * Converts an object of type O to gzip-compressed bytes and back. A subclass implements HandleSave
 * and HandleLoad using the Write and Read helpers. Save and Load first build a new stream chain in
 * the instance's fields: a memory stream, a gzip stream, and a binary writer or reader. The
 * helpers therefore depend on one of those calls having set the chain up. No names or types are
 * stored with the values, so HandleLoad must read exactly what HandleSave wrote, in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Compression;
using System.IO;

public abstract class Codec<O>
{
        BinaryWriter Writer;
        BinaryReader Reader;

        MemoryStream Stream;
        GZipStream GZipStream;

        public abstract O HandleLoad();
        public abstract void HandleSave(O o);

        /// <summary>
        /// The data is decompressed only as HandleLoad pulls values, so truncated or corrupt input
        /// shows up as an exception from one of the Read helpers.
        /// </summary>
        public O Load(byte[] bytes)
        {
                Stream = new MemoryStream(bytes);
                GZipStream = new GZipStream(Stream, CompressionMode.Decompress);
                Reader = new BinaryReader(GZipStream);

                return HandleLoad();
        }

        public byte[] Save(O o)
        {
                Stream = new MemoryStream();
                GZipStream = new GZipStream(Stream, CompressionMode.Compress);
                // Closing the writer flushes and closes the gzip stream, so every compressed byte
                // is in Stream before it is returned.
                Writer = new BinaryWriter(GZipStream, Encoding.UTF8);

                HandleSave(o);
                Writer.Close();
                return Stream.ToArray();
        }

        public void WriteInteger(int value)
        {
                Writer.Write(value);
        }

        public int ReadInteger()
        {
                return Reader.ReadInt32();
        }

        public void WriteIntegerArray(int[] value)
        {
                // The layout is a 4-byte count, then one 4-byte integer per item, so [7, 9] takes
                // 12 bytes before compression.
                WriteInteger(value.Length);

                foreach (int item in value)
                {
                        WriteInteger(item);
                }
        }

        public int[] ReadIntegerArray()
        {
                int count = ReadInteger();

                // WriteIntegerArray never writes a negative count, so a negative value here means
                // the data does not match. A count of 0 yields an empty array.
                if (count < 0)
                {
                        throw new InvalidDataException("Negative array length");
                }

                List<int> items = new List<int>();

                for (int i = 0; i < count; i++)
                {
                        items.Add(ReadInteger());
                }

                return items.ToArray();
        }

        public void WriteShort(short value)
        {
                Writer.Write(value);
        }

        public short ReadShort()
        {
                return Reader.ReadInt16();
        }

        public void WriteByte(byte value)
        {
                Writer.Write(value);
        }

        public byte ReadByte()
        {
                return Reader.ReadByte();
        }

        public void WriteString(string value)
        {
                // Null and empty strings both write a length of 0. The literal 0 is an int, so
                // this is the same 4 bytes ReadString expects, and both read back as null. The
                // length counts UTF-8 bytes, not characters.
                if (value == null || value.Length == 0)
                {
                        Writer.Write(0);
                        return;
                }

                byte[] bytes = Encoding.UTF8.GetBytes(value);

                Writer.Write(bytes.Length);
                Writer.Write(bytes);
        }

        public string ReadString()
        {
                int length = Reader.ReadInt32();
                
                if (length == 0)
                        return null;

                if (length < 0)
                {
                        throw new InvalidDataException("Negative string length");
                }

                using (MemoryStream buffer = new MemoryStream())
                {
                        int remaining = length;

                        while (remaining > 0)
                        {
                                // Reads at most 4096 bytes per pass, so a length of 10000 reads
                                // 4096, 4096 and 1808. A short chunk means the stream has ended,
                                // and whatever arrived is decoded instead of failing.
                                int requested = Math.Min(remaining, 4096);
                                byte[] chunk = Reader.ReadBytes(requested);

                                buffer.Write(chunk, 0, chunk.Length);
                                remaining -= chunk.Length;

                                if (chunk.Length < requested)
                                {
                                        break;
                                }
                        }

                        // GetBuffer avoids a copy, but its array can be longer than the data,
                        // hence the explicit length.
                        return Encoding.UTF8.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
                }
        }

        public void WriteBoolean(bool value)
        {
                Writer.Write(value);
        }

        public bool ReadBoolean()
        {
                return Reader.ReadBoolean();
        }
}
