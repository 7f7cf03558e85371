/*
 * Exposes a Modbus TCP client I/O driver class to the runtime under the name given in its IODriver
 * attribute. Init walks the input and output group arrays and hands each group's position and
 * first parameter to the per-direction setup methods. Every typed Read and Write accessor goes
 * through ReadByteBuffer or WriteByteBuffer, pointing it at the raw bytes of a single value. The
 * value's type fixes the byte count at 1, 2, 4 or 8, and the bytes keep the host's memory order.
 */
using System.Iec61131Lib;
using Eclr;
using Eclr.Pcos;

namespace com.ixbeza.MotionWorksIEC.IODrv
{
    public enum IODirection
    {
        INPUT = 0x01,
        OUTPUT = 0x02
    }

    [Native]
    [IODriver("MBCIODrv")]
    unsafe public class MBTCPClientIODrv
    {
        public MBTCPClientIODrv()
        {
        }

        ~MBTCPClientIODrv()
        {
        }

        #region pcosLib Methods

        [Managed]
        public void Init(IOGroup[] in_array, IOGroup[] out_array)
        {
            // Input and output groups are numbered separately, each starting at 0. Both arrays
            // must be non-null, and every group needs at least one param entry, because param[0]
            // is read unconditionally.
            for (int i = 0; i < in_array.Length; i++)
            {
                // For example, the third input group is set up with idx 2 and its own param[0] as
                // the id.
                InitInput(i, in_array[i].param[0]);
            }

            for (int i = 0; i < out_array.Length; i++)
            {
                InitOutput(i, out_array[i].param[0]);
            }
        }

        private readonly Dictionary<int, Memory<byte>> inputs = new Dictionary<int, Memory<byte>>();
        private readonly Dictionary<int, Memory<byte>> outputs = new Dictionary<int, Memory<byte>>();
        private Memory<byte> group;

        protected void InitInput(int idx, ushort id)
        {
            inputs[idx] = IODevices.Memory($"MBCIODrv {id}");
        }

        protected void InitOutput(int idx, ushort id)
        {
            outputs[idx] = IODevices.Memory($"MBCIODrv {id}");
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        [Managed]
        public void BeginReadAll()
        {
        }

        [Managed]
        public void EndReadAll()
        {
        }

        [Managed]
        public void EndReadGroup()
        {
        }

        [Managed]
        public void BeginWriteAll()
        {
        }

        [Managed]
        public void EndWriteAll()
        {
        }

        public void BeginReadGroup(int zIndex)
        {
            group = inputs[zIndex];
        }

        public void BeginWriteGroup(int zIndex)
        {
            group = outputs[zIndex];
        }

        public void EndWriteGroup()
        {
        }

        public void ReadByteBuffer(int zOffset, byte *pBuffer, int zCount)
        {
            group.Span.Slice(zOffset, zCount).CopyTo(new Span<byte>(pBuffer, zCount));
        }

        public void WriteByteBuffer(int zOffset, byte *pBuffer, int zCount)
        {
            new Span<byte>(pBuffer, zCount).CopyTo(group.Span.Slice(zOffset));
        }

        /// <summary>
        /// Each typed reader hands ReadByteBuffer the address of its own local as the destination.
        /// The byte count equals the local's size, so the buffer fills exactly that value.
        /// </summary>
        [Managed]
        public sbyte ReadSByte(int zOffset)
        {
            sbyte value;
            // The cast lets one byte-oriented routine fill any scalar type, one byte at a time.
            ReadByteBuffer(zOffset, (byte *)&value, 1);
            return value;
        }

        [Managed]
        public short ReadInt16(int zOffset)
        {
            short value;
            ReadByteBuffer(zOffset, (byte *)&value, 2);
            return value;
        }

        [Managed]
        public int ReadInt32(int zOffset)
        {
            int value;
            // For example, ReadInt32(8) asks ReadByteBuffer for 4 bytes starting at offset 8 and
            // returns them as an int.
            ReadByteBuffer(zOffset, (byte *)&value, 4);
            return value;
        }

        [Managed]
        public byte ReadByte(int zOffset)
        {
            byte value;
            ReadByteBuffer(zOffset, &value, 1);
            return value;
        }

        [Managed]
        public ushort ReadUInt16(int zOffset)
        {
            ushort value;
            ReadByteBuffer(zOffset, (byte *)&value, 2);
            return value;
        }

        [Managed]
        public uint ReadUInt32(int zOffset)
        {
            uint value;
            ReadByteBuffer(zOffset, (byte *)&value, 4);
            return value;
        }

        [Managed]
        public float ReadSingle(int zOffset)
        {
            float value;
            ReadByteBuffer(zOffset, (byte *)&value, 4);
            return value;
        }

        [Managed]
        public double ReadDouble(int zOffset)
        {
            double value;
            // A double takes 8 bytes, the widest transfer any accessor here makes.
            ReadByteBuffer(zOffset, (byte *)&value, 8);
            return value;
        }

        /// <summary>
        /// Each writer passes the address of its by-value parameter, so WriteByteBuffer reads the
        /// bytes of the method's own copy of the caller's value.
        /// </summary>
        [Managed]
        public void WriteSByte(int zOffset, sbyte zValue)
        {
            WriteByteBuffer(zOffset, (byte *)&zValue, 1);
        }

        [Managed]
        public void WriteInt16(int zOffset, short zValue)
        {
            WriteByteBuffer(zOffset, (byte*)&zValue, 2);
        }

        [Managed]
        public void WriteInt32(int zOffset, int zValue)
        {
            // For example, WriteInt32(4, v) hands WriteByteBuffer the 4 bytes of v, in host order,
            // for offset 4.
            WriteByteBuffer(zOffset, (byte *)&zValue, 4);
        }

        [Managed]
        public void WriteByte(int zOffset, byte zValue)
        {
            WriteByteBuffer(zOffset, &zValue, 1);
        }

        [Managed]
        public void WriteUInt16(int zOffset, ushort zValue)
        {
            WriteByteBuffer(zOffset, (byte *)&zValue, 2);
        }

        [Managed]
        public void WriteUInt32(int zOffset, uint zValue)
        {
            WriteByteBuffer(zOffset, (byte *)&zValue, 4);
        }

        [Managed]
        public void WriteSingle(int zOffset, float zValue)
        {
            WriteByteBuffer(zOffset, (byte *)&zValue, 4);
        }

        [Managed]
        public void WriteDouble(int zOffset, double zValue)
        {
            // The 8-byte width here matches ReadDouble, so a double written at an offset can be
            // read back at the same offset.
            WriteByteBuffer(zOffset, (byte *)&zValue, 8);
        }

        #endregion
    }
}
