/*
 * Calls per-group setup with each configured group's first param value and channels every typed
 * value transfer through one byte copy in each direction. Init passes InitInput the input group's
 * array position and param[0], then does the same for outputs through InitOutput. Typed readers
 * fill a local of 1, 2, 4 or 8 bytes via ReadByteBuffer and return it. Typed writers pass the
 * address and width of their argument to WriteByteBuffer.
 */
using System.Iec61131Lib;
using Eclr.Pcos;


namespace com.ixbeza.MotionWorksIEC.IODrv
{
    [IODriver("ESIODrv")]
    [Eclr.Native]
    public class EIPServerIODrv
    {
        //    -----------------------------------------------
        //    PUBLIC METHODS ------------------------
        //    -----------------------------------------------
        //
        //  ctor()
        //
        public EIPServerIODrv()
        {

        }

        //  dtor()
        ~EIPServerIODrv()
        {

        }


        [Eclr.Managed]
        public void Init(IOGroup[] in_array, IOGroup[] out_array)
        {
            // Input groups are taken in array order with idx equal to their position. An empty
            // array makes no calls, and a null one throws at Length.
            for (int i=0;  i < in_array.Length; i++)
            {
                // Only param[0] is read and passed on as the instance value. The group needs at
                // least one param entry.
                InitInput(i, in_array[i].param[0]);
            }
	
            // Output numbering begins at 0 again, independent of how many input groups came
            // before.
            for (int i=0; i < out_array.Length; i++)
            {
                InitOutput(i, out_array[i].param[0]);
            }
        }

        private readonly Dictionary<int, Memory<byte>> inputs = new Dictionary<int, Memory<byte>>();
        private readonly Dictionary<int, Memory<byte>> outputs = new Dictionary<int, Memory<byte>>();
        private Memory<byte> group;

        protected void InitInput(int idx, ushort instance)
        {
            inputs[idx] = IODevices.Memory($"ESIODrv {instance}");
        }

        protected void InitOutput(int idx, ushort instance)
        {
            outputs[idx] = IODevices.Memory($"ESIODrv {instance}");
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
        {

        }
    
        [Eclr.Managed]
        public	void	EndReadGroup()
        {
        }

        // -----------------------------------------------
        //  BeginWriteAll()
        //
        [Eclr.Managed]
        public void BeginWriteAll()
        {
        }
    
        // -----------------------------------------------
        //  EndWriteAll()
        //
        //  
        [Eclr.Managed]
        public void		EndWriteAll()
        {
        }
    
        public void		EndWriteGroup()
        {
        }

        public void		BeginReadGroup(int zIndex)
        {
            group = inputs[zIndex];
        }
    
        public void		BeginWriteGroup(int zIndex)
        {
            group = outputs[zIndex];
        }

        unsafe public void ReadByteBuffer(int zOffset, byte* pBuffer, int zCount)
        {
            group.Span.Slice(zOffset, zCount).CopyTo(new Span<byte>(pBuffer, zCount));
        }

        /// <summary>
        /// pBuffer points to a writer's parameter copy holding exactly zCount bytes, and it is
        /// valid only until this call returns.
        /// </summary>
        unsafe public void WriteByteBuffer(int zOffset, byte* pBuffer, int zCount)
        {
            new Span<byte>(pBuffer, zCount).CopyTo(group.Span.Slice(zOffset));
        }


        /// <summary>
        /// The byte is read as signed, so 0xFF gives -1 here and 255 from ReadByte.
        /// </summary>
        [Eclr.Managed]
        unsafe public sbyte ReadSByte (int zOffset) {sbyte rval; ReadByteBuffer(zOffset, (byte*)&rval, 1); return rval;}
        [Eclr.Managed]
        unsafe public short	ReadInt16 (int zOffset) {short rval; ReadByteBuffer(zOffset, (byte*)&rval, 2); return rval;}
        [Eclr.Managed]
        unsafe public int ReadInt32 (int zOffset) {int rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}

        [Eclr.Managed]
        unsafe public byte		ReadByte (int zOffset) {byte rval; ReadByteBuffer(zOffset, &rval, 1); return rval;}
        [Eclr.Managed]
        unsafe public ushort	ReadUInt16 (int zOffset) {ushort rval; ReadByteBuffer(zOffset, (byte*)&rval, 2); return rval;}
        /// <summary>
        /// rval is filled in place from four bytes at zOffset, in native byte order with no swap.
        /// </summary>
        [Eclr.Managed]
        unsafe public uint ReadUInt32 (int zOffset) {uint rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}

        [Eclr.Managed]
        unsafe public float ReadSingle (int zOffset) {float rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}
        /// <summary>
        /// A double needs eight bytes, so offset 0 covers bytes 0 to 7.
        /// </summary>
        [Eclr.Managed]
        unsafe public double ReadDouble (int zOffset) {double rval; ReadByteBuffer(zOffset, (byte*)&rval, 8); return rval;}

        /// <summary>
        /// Each writer hands over its own parameter's bytes at its type's width, matching the
        /// corresponding reader.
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

        /// <summary>
        /// WriteSingle passes the raw IEEE 754 bits of the float. Reading them back with ReadInt32
        /// gives the bit pattern, not the number.
        /// </summary>
        [Eclr.Managed]
        unsafe public void WriteSingle (int zOffset, float zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 4);}
        [Eclr.Managed]
        unsafe public void WriteDouble (int zOffset, double zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 8);}

    }


}
