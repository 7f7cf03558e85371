/*
 * Passes each configured group's first param value to per-group setup and routes all typed value
 * transfers through two byte-copy methods. Init calls InitInput with the input group's array
 * position and param[0], then InitOutput the same way for output groups. Every typed reader fills
 * a local of its type's width through ReadByteBuffer, and every writer passes its argument's bytes
 * to WriteByteBuffer.
 */
using System.Iec61131Lib;
using Eclr.Pcos;


namespace com.ixbeza.MotionWorksIEC.IODrv
{
    [IODriver("ECIODrv")]
    [Eclr.Native]
    public class EIPClientIODrv
    {
        //    -----------------------------------------------
        //    PUBLIC METHODS ------------------------
        //    -----------------------------------------------
        //
        //  ctor()
        //
        public EIPClientIODrv()
        {

        }

        //  dtor()
        ~EIPClientIODrv()
        {

        }

        [Eclr.Managed]
        public void Init(IOGroup[] in_array, IOGroup[] out_array)
        {
            // Inputs are numbered by array position from 0. An empty array makes no calls, and a
            // null one throws at Length.
            for (int i=0;  i < in_array.Length; i++)
            {
                // Only param[0] is read; any further param values and the group size are not used
                // in this driver.
                InitInput(i, in_array[i].param[0]);
            }
	
            // Output idx restarts at 0, so input group 0 and output group 0 are separate and are
            // told apart only by the method called.
            for (int i=0; i < out_array.Length; i++)
            {
                InitOutput(i, out_array[i].param[0]);
            }

        }

        private readonly Dictionary<int, Memory<byte>> inputs = new Dictionary<int, Memory<byte>>();
        private readonly Dictionary<int, Memory<byte>> outputs = new Dictionary<int, Memory<byte>>();
        private Memory<byte> group;

        protected void InitInput(int idx, ushort id)
        {
            inputs[idx] = IODevices.Memory($"ECIODrv {id}");
        }

        protected void InitOutput(int idx, ushort id)
        {
            outputs[idx] = IODevices.Memory($"ECIODrv {id}");
        }


        public void Open()
        {}


        public void Close()
        {}


        //  BeginReadAll()
        //
        [Eclr.Managed]
        public void BeginReadAll()
        {}

        // -----------------------------------------------
        //  EndReadAll()
        //
        //  
        [Eclr.Managed]
        public void EndReadAll()
        {}
    
        // -----------------------------------------------
        //  BeginWriteAll()
        //
        [Eclr.Managed]
        public void BeginWriteAll()
        {}
    
        // -----------------------------------------------
        //  EndWriteAll()
        //
        //  
        [Eclr.Managed]
        public void EndWriteAll()
        {}
    

        public void BeginReadGroup(int zIndex)
        {
            group = inputs[zIndex];
        }

        public void EndReadGroup()
        {}

        public void BeginWriteGroup(int zIndex)
        {
            group = outputs[zIndex];
        }

        public void EndWriteGroup()
        {}

        /// <summary>
        /// zOffset and zCount are byte units. Each typed helper passes the exact size of one value,
        /// so the copy must not exceed zCount.
        /// </summary>
        unsafe public void ReadByteBuffer(int zOffset, byte* pBuffer, int zCount)
        {
            group.Span.Slice(zOffset, zCount).CopyTo(new Span<byte>(pBuffer, zCount));
        }

        unsafe public void WriteByteBuffer(int zOffset, byte* pBuffer, int zCount)
        {
            new Span<byte>(pBuffer, zCount).CopyTo(group.Span.Slice(zOffset));
        }


        /// <summary>
        /// Reads one byte as signed, so 0x80 comes back as -128.
        /// </summary>
        [Eclr.Managed]
        unsafe public sbyte ReadSByte (int zOffset) {sbyte rval; ReadByteBuffer(zOffset, (byte*)&rval, 1); return rval;}
        [Eclr.Managed]
        unsafe public short	ReadInt16 (int zOffset) {short rval; ReadByteBuffer(zOffset, (byte*)&rval, 2); return rval;}
        /// <summary>
        /// The target is a stack local and its address is valid only during the call. The four
        /// bytes are taken in native order without swapping.
        /// </summary>
        [Eclr.Managed]
        unsafe public int ReadInt32 (int zOffset) {int rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}

        [Eclr.Managed]
        unsafe public byte		ReadByte (int zOffset) {byte rval; ReadByteBuffer(zOffset, &rval, 1); return rval;}
        [Eclr.Managed]
        unsafe public ushort	ReadUInt16 (int zOffset) {ushort rval; ReadByteBuffer(zOffset, (byte*)&rval, 2); return rval;}
        [Eclr.Managed]
        unsafe public uint ReadUInt32 (int zOffset) {uint rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}

        [Eclr.Managed]
        unsafe public float ReadSingle (int zOffset) {float rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}
        /// <summary>
        /// Eight bytes from zOffset make up the double, for example bytes 8 to 15 for offset 8.
        /// </summary>
        [Eclr.Managed]
        unsafe public double ReadDouble (int zOffset) {double rval; ReadByteBuffer(zOffset, (byte*)&rval, 8); return rval;}

        /// <summary>
        /// Writers pass the address of their by-value parameter and that type's width, the same
        /// widths the readers use.
        /// </summary>
        [Eclr.Managed]
        unsafe public void WriteSByte (int zOffset, sbyte zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 1);}
        [Eclr.Managed]
        unsafe public void WriteInt16 (int zOffset, short zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 2);}
        [Eclr.Managed]
        unsafe public void WriteInt32 (int zOffset, int zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 4);}

        [Eclr.Managed]
        unsafe public void WriteByte (int zOffset, byte zValue) {WriteByteBuffer(zOffset, &zValue, 1);}
        [Eclr.Managed]
        unsafe public void WriteUInt16 (int zOffset, ushort zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 2);}
        [Eclr.Managed]
        unsafe public void WriteUInt32 (int zOffset, uint zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 4);}

        [Eclr.Managed]
        unsafe public void WriteSingle (int zOffset, float zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 4);}
        /// <summary>
        /// Writes the eight IEEE 754 bytes of the double, not a converted integer.
        /// </summary>
        [Eclr.Managed]
        unsafe public void WriteDouble (int zOffset, double zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 8);}

    }


}
