/*
 * Checks that ByteWriter and ByteReader agree on field sizes and byte order: little-endian by
 * default, big-endian when the flag is false. Also checks that strings are cut or zero-padded to
 * their field, and that bad reads throw without moving the position.
 */
using System;
using System.Text;
using PelleRio;
using Xunit;

public class ByteStreamTests
{
    [Fact]
    public void FieldsWrittenAreReadBack()
    {
        var w = new ByteWriter(4);
        w.WriteString("AB", 4);
        w.WriteUInt(0xAB, 1);
        w.WriteUInt(0x1234, 2);
        w.WriteUInt(0x123456, 3, false);
        w.WriteInt(-2, 4);
        w.WriteUInt(0x01020304, 4, false);
        w.WriteBytes(new byte[] { 9, 8 });
        byte[] data = w.ToArray();
        // 4+1+2+3+4+4+2 gives 20 bytes, well past the 4 the writer was created with.
        Assert.Equal(20, data.Length);
        // 0x1234 by default is stored as 34 12, and 0x123456 with false as 12 34 56.
        Assert.Equal(new byte[] { 0x41, 0x42, 0, 0, 0xAB, 0x34, 0x12, 0x12, 0x34, 0x56 }, new ArraySegment<byte>(data, 0, 10));

        var r = new ByteReader(data);
        Assert.Equal("AB\0\0", r.ReadString(4));
        Assert.Equal(0xABu, r.ReadUInt(1));
        Assert.Equal(0x1234u, r.ReadUInt(2));
        Assert.Equal(0x123456u, r.ReadUInt(3, false));
        Assert.Equal(-2, r.ReadInt(4));
        Assert.Equal(0x01020304, r.ReadInt(4, false));
        Assert.Equal(new byte[] { 9, 8 }, r.ReadBytes(2));
        Assert.Equal(0, r.Remaining);
    }

    [Fact]
    public void StringLongerThanFieldIsCut()
    {
        var w = new ByteWriter(0);
        w.WriteString("ABCDEF", 3, Encoding.ASCII);
        Assert.Equal(new byte[] { 0x41, 0x42, 0x43 }, w.ToArray());
    }

    [Fact]
    public void ErrorPaths()
    {
        var r = new ByteReader(new byte[] { 1, 2 });
        Assert.Throws<InvalidOperationException>(() => r.ReadUInt(3));
        Assert.Throws<InvalidOperationException>(() => r.ReadString(3));
        Assert.Throws<ArgumentOutOfRangeException>(() => r.ReadUInt(0));
        Assert.Throws<ArgumentOutOfRangeException>(() => r.ReadInt(5));
        Assert.Equal(0, r.Position);
        Assert.Throws<ArgumentOutOfRangeException>(() => new ByteWriter().WriteUInt(1, 5));
    }
}
