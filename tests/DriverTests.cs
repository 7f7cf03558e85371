/*
 * Runs each driver through the runtime's call sequence against the device memory from
 * IODevices.Memory, then checks the bytes directly. The Drivers table lists two param sets per
 * driver type, each with the device name and byte start it is expected to reach. The first theory
 * checks that reads find seeded bytes and that an output group reaches its own device. The second
 * writes every typed value, compares raw bytes, and reads them back at other widths and signs. The
 * third checks how Init fails on null arrays and on params one element short.
 */
using System;
using System.Iec61131Lib;
using System.Linq;
using com.ixbeza.MotionWorksIEC.IODrv;
using Eclr.Pcos;
using Xunit;

public class DriverTests
{
    // Each driver with the params of two groups, and the device name and start that each names.
    public static TheoryData<Type, ushort[], string, int, ushort[], string, int> Drivers => new()
    {
        { typeof(AnalogIODrv),      new ushort[] { 1, 10, 2 },    "AIODrv 1 10",   0, new ushort[] { 1, 11, 2 },    "AIODrv 1 11",   0 },
        { typeof(EIPClientIODrv),   new ushort[] { 10 },          "ECIODrv 10",    0, new ushort[] { 11 },          "ECIODrv 11",    0 },
        { typeof(EIPServerIODrv),   new ushort[] { 10 },          "ESIODrv 10",    0, new ushort[] { 11 },          "ESIODrv 11",    0 },
        { typeof(LIODrv),           new ushort[] { 1, 0, 10, 4 }, "LIODrv 1 0 10", 4, new ushort[] { 1, 0, 11, 6 }, "LIODrv 1 0 11", 6 },
        { typeof(MBTCPClientIODrv), new ushort[] { 10 },          "MBCIODrv 10",   0, new ushort[] { 11 },          "MBCIODrv 11",   0 },
        { typeof(MBTCPServerIODrv), new ushort[] { 10, 3, 1 },    "MBSIODrv 10",   6, new ushort[] { 11, 100, 1 },  "MBSIODrv 11", 200 },
        { typeof(ServoNetIODrv),    new ushort[] { 1, 2, 10, 8 }, "SNIODrv 1 2 10", 8, new ushort[] { 1, 2, 11, 2 }, "SNIODrv 1 2 11", 2 },
    };

    static IOGroup Group(ushort[] param) => new IOGroup { param = param, size = 8 };

    [Theory, MemberData(nameof(Drivers))]
    public void RuntimeCycleReadsAndWritesTheDevices(Type type, ushort[] p0, string dev0, int start0, ushort[] p1, string dev1, int start1)
    {
        // Device memory is static and shared by every test. These offsets (2 and 10 past the
        // start) stay clear of the 100–147 range the next theory uses on the same device.
        byte[] mem0 = IODevices.Memory(dev0), mem1 = IODevices.Memory(dev1);
        // Seeding at offset 2 of each group's start means ReadInt32(2) must return it. For LIODrv
        // that is bytes 6–9 of "LIODrv 1 0 10".
        BitConverter.TryWriteBytes(mem0.AsSpan(start0 + 2), 111);
        BitConverter.TryWriteBytes(mem1.AsSpan(start1 + 2), 222);

        dynamic drv = Activator.CreateInstance(type);
        // Output group 0 names the device of input group 1: outputs are numbered apart from inputs.
        drv.Init(new[] { Group(p0), Group(p1) }, new[] { Group(p1) });
        drv.Open();
        drv.BeginReadAll();
        drv.BeginReadGroup(0);
        int read0 = drv.ReadInt32(2);
        drv.EndReadGroup();
        drv.BeginReadGroup(1);
        int read1 = drv.ReadInt32(2);
        drv.EndReadGroup();
        drv.EndReadAll();
        drv.BeginWriteAll();
        drv.BeginWriteGroup(0);
        drv.WriteInt16(10, (short)-2);
        drv.EndWriteGroup();
        drv.EndWriteAll();
        drv.Close();

        Assert.Equal(111, read0);
        Assert.Equal(222, read1);
        // The write lands on p1's device because output group 0 was built from p1.
        Assert.Equal(-2, BitConverter.ToInt16(mem1, start1 + 10));
        // Device mem0 staying zero shows the write did not follow input group 0.
        Assert.Equal(0, BitConverter.ToInt16(mem0, start0 + 10));
    }

    [Theory, MemberData(nameof(Drivers))]
    public void TypedReadersAndWritersKeepWidthAndSign(Type type, ushort[] p0, string dev0, int start0, ushort[] p1, string dev1, int start1)
    {
        byte[] mem = IODevices.Memory(dev0);
        // Filling with 0xAA makes any byte a writer touches outside its width show up. Bytes 1, 3,
        // 6–7 and the other gaps must stay 0xAA.
        mem.AsSpan(start0 + 100, 48).Fill(0xAA);
        dynamic drv = Activator.CreateInstance(type);
        drv.Init(new[] { Group(p0) }, new[] { Group(p0) });

        drv.BeginWriteGroup(0);
        drv.WriteSByte(100, (sbyte)-128);
        drv.WriteByte(102, (byte)200);
        drv.WriteInt16(104, (short)-2);
        drv.WriteUInt16(108, (ushort)0xBEEF);
        drv.WriteInt32(112, -3);
        drv.WriteUInt32(120, 0xDEADBEEF);
        drv.WriteSingle(128, 1.5f);
        drv.WriteDouble(136, Math.PI);

        byte[] expected = Enumerable.Repeat((byte)0xAA, 48).ToArray();
        // The sbyte -128 is stored as 0x80.
        expected[0] = 0x80;
        expected[2] = 200;
        BitConverter.TryWriteBytes(expected.AsSpan(4), (short)-2);
        BitConverter.TryWriteBytes(expected.AsSpan(8), (ushort)0xBEEF);
        BitConverter.TryWriteBytes(expected.AsSpan(12), -3);
        BitConverter.TryWriteBytes(expected.AsSpan(20), 0xDEADBEEF);
        BitConverter.TryWriteBytes(expected.AsSpan(28), 1.5f);
        BitConverter.TryWriteBytes(expected.AsSpan(36), Math.PI);
        // The check runs before EndWriteGroup, and without Open or BeginWriteAll. So each write
        // must already be in device memory.
        Assert.Equal(expected, mem.AsSpan(start0 + 100, 48).ToArray());

        drv.BeginReadGroup(0);
        sbyte s8 = drv.ReadSByte(100);
        // Reading the same 0x80 byte unsigned gives 128.
        byte u8 = drv.ReadByte(100);
        short s16 = drv.ReadInt16(104);
        // The bits of -2 read as ushort give 0xFFFE.
        ushort u16 = drv.ReadUInt16(104);
        int s32 = drv.ReadInt32(112);
        uint u32 = drv.ReadUInt32(120);
        // ReadInt32 at the float's offset must return its raw bits unchanged.
        int floatBits = drv.ReadInt32(128);
        float f = drv.ReadSingle(128);
        double d = drv.ReadDouble(136);
        Assert.Equal((-128, 128, -2, 0xFFFE, -3, 0xDEADBEEF), (s8, u8, s16, u16, s32, u32));
        Assert.Equal(BitConverter.SingleToInt32Bits(1.5f), floatBits);
        Assert.Equal((1.5f, Math.PI), (f, d));
    }

    [Theory, MemberData(nameof(Drivers))]
    public void InitRejectsNullArraysAndShortParams(Type type, ushort[] p0, string dev0, int start0, ushort[] p1, string dev1, int start1)
    {
        dynamic drv = Activator.CreateInstance(type);
        Assert.Throws<NullReferenceException>(() => { drv.Init(null, new IOGroup[0]); });
        Assert.Throws<NullReferenceException>(() => { drv.Init(new IOGroup[0], null); });
        // p0[..^1] drops the last param, for example LIODrv's four down to three, so Init indexes
        // past the end.
        Assert.Throws<IndexOutOfRangeException>(() => { drv.Init(new[] { Group(p0[..^1]) }, new IOGroup[0]); });
        Assert.Throws<IndexOutOfRangeException>(() => { drv.Init(new[] { Group(p0) }, new[] { Group(p0[..^1]) }); });
    }
}
