/*
 * Round-trips a small Codec subclass and feeds Load hand-made bytes whose lengths are negative,
 * which must throw InvalidDataException.
 */
using System.IO;
using Xunit;

public class CodecTests
{
    // A codec of a few strings and one integer array, in the order the rules are checked.
    class SampleCodec : Codec<(string[] strings, int[] numbers)>
    {
        /// <summary>
        /// Reads three strings and then the array, the order HandleSave writes them; the data is
        /// read in sequence, so the two methods must agree.
        /// </summary>
        public override (string[] strings, int[] numbers) HandleLoad() =>
            (new[] { ReadString(), ReadString(), ReadString() }, ReadIntegerArray());

        public override void HandleSave((string[] strings, int[] numbers) o)
        {
            foreach (string s in o.strings) WriteString(s);
            WriteIntegerArray(o.numbers);
        }
    }

    [Fact]
    public void StringsAndArraysRoundTrip()
    {
        SampleCodec codec = new SampleCodec();
        // Covers an empty string, null, a non-ASCII one, a negative number and one above 65535.
        byte[] bytes = codec.Save((new[] { "", null, "Zoë's XI" }, new[] { 3, -1, 70000 }));
        var loaded = codec.Load(bytes);
        Assert.Equal(new string[] { null, null, "Zoë's XI" }, loaded.strings); // empty and null both come back null
        Assert.Equal(new[] { 3, -1, 70000 }, loaded.numbers);
    }

    [Fact]
    public void NegativeLengthsAreBadData()
    {
        SampleCodec codec = new SampleCodec();
        byte[] negativeString = Gzip(w => w.Write(-5));
        // Three zero lengths get past the three ReadString calls, so the -1 reaches
        // ReadIntegerArray.
        byte[] negativeArray = Gzip(w => { w.Write(0); w.Write(0); w.Write(0); w.Write(-1); });
        Assert.Throws<InvalidDataException>(() => codec.Load(negativeString));
        Assert.Throws<InvalidDataException>(() => codec.Load(negativeArray));
    }

    static byte[] Gzip(System.Action<BinaryWriter> write)
    {
        MemoryStream stream = new MemoryStream();
        // The writer is disposed before ToArray so the GZip stream writes its end;
        // MemoryStream.ToArray still works on a closed stream.
        using (BinaryWriter writer = new BinaryWriter(new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress)))
            write(writer);
        return stream.ToArray();
    }
}
