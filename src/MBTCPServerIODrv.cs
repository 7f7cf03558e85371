/*
 * Reads each configured input and output group once at Init and funnels every typed value transfer
 * into one pair of byte-buffer methods. Init walks the input array, then the output array, taking
 * three param values from each group and passing them, with the group's array position, to
 * InitInput or InitOutput. Each typed Read or Write call hands ReadByteBuffer or WriteByteBuffer
 * an offset, the address of a local value and that type's byte width. How bytes reach or leave the
 * device is therefore decided in those two methods alone.
 */
using System.Iec61131Lib;
using Eclr.Pcos;




namespace com.ixbeza.MotionWorksIEC.IODrv
{
    [IODriver("MBSIODrv")]
    [Eclr.Native]
    public class MBTCPServerIODrv
    {
//    -----------------------------------------------
//    PUBLIC METHODS ------------------------
//    -----------------------------------------------
//
//  ctor()
//
    public MBTCPServerIODrv()
    {
    }

//  dtor()
    ~MBTCPServerIODrv()
    {
    }
//  -----------------------------------------------
//  Init(IOGroup[] in_array, IOGroup[] out_array)
//
    [Eclr.Managed]
    public void Init(IOGroup[] in_array, IOGroup[] out_array)
    {
	    // Input groups are numbered from 0 by array position, so the third input group reaches
	    // InitInput with idx 2. An empty array makes no calls, and a null array throws at Length.
	    for (int i=0;  i < in_array.Length; i++)
	    {
            // Each group must carry at least three param values, read in fixed order as type,
            // address and count.
            ushort type = in_array[i].param[0];
            ushort addr = in_array[i].param[1];
            ushort n    = in_array[i].param[2];
            InitInput(i, type, addr, n);
	    }
	
	    // Output numbering restarts at 0, so input group 0 and output group 0 are separate entries
	    // told apart only by which method receives them.
	    for (int i=0; i < out_array.Length; i++)
	    {
            ushort type = out_array[i].param[0];
            ushort addr = out_array[i].param[1];
            ushort n    = out_array[i].param[2];
            InitOutput(i, type, addr, n);
	    }
    }

    private readonly Dictionary<int, Memory<byte>> inputs = new Dictionary<int, Memory<byte>>();
    private readonly Dictionary<int, Memory<byte>> outputs = new Dictionary<int, Memory<byte>>();
    private Memory<byte> group;

    protected void InitInput(int idx, ushort type, ushort  addr, ushort n)
    {
        inputs[idx] = IODevices.Memory($"MBSIODrv {type}").AsMemory(2 * addr);
    }

    protected void InitOutput(int idx, ushort type, ushort addr, ushort n)
    {
        outputs[idx] = IODevices.Memory($"MBSIODrv {type}").AsMemory(2 * addr);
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

//
// -----------------------------------------------
//  EndReadAll()
//
//  
    [Eclr.Managed]
    public void EndReadAll()
    {}


    //  EndReadGroup()
    //
    [Eclr.Managed]
    public	void	EndReadGroup()
    {}
    
    //  PUBLIC METHODS ------------------------
    //
    //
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
    public void		EndWriteAll()
    {}

    public void		BeginReadGroup(int zIndex)
    {
        group = inputs[zIndex];
    }
    
    public void		BeginWriteGroup(int zIndex)
    {
        group = outputs[zIndex];
    }

    public void		EndWriteGroup()
    {}

    /// <summary>
    /// zOffset and zCount are byte units. The typed readers expect exactly zCount bytes to be
    /// placed at pBuffer.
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
    /// The single byte is taken as signed: a raw 0xFF yields -1 here but 255 from ReadByte.
    /// </summary>
    [Eclr.Managed]
    unsafe public sbyte	ReadSByte (int zOffset) {sbyte rval; ReadByteBuffer(zOffset, (byte*)&rval, 1); return rval;}
    [Eclr.Managed]
    unsafe public short	ReadInt16 (int zOffset) {short rval; ReadByteBuffer(zOffset, (byte*)&rval, 2); return rval;}
    /// <summary>
    /// rval is a stack local, so the pointer is valid only during the call. The four bytes land in
    /// rval as they are, in the processor's native byte order, with no swapping. Offset 8 fills
    /// rval from bytes 8 to 11.
    /// </summary>
    [Eclr.Managed]
    unsafe public int ReadInt32 (int zOffset) {int rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}

    [Eclr.Managed]
    unsafe public byte		ReadByte (int zOffset) {byte rval; ReadByteBuffer(zOffset, &rval, 1); return rval;}
    [Eclr.Managed]
    unsafe public ushort	ReadUInt16 (int zOffset) {ushort rval; ReadByteBuffer(zOffset, (byte*)&rval, 2); return rval;}
    [Eclr.Managed]
    unsafe public uint ReadUInt32 (int zOffset) {uint rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}

    /// <summary>
    /// The four bytes are read as a float bit pattern; no integer-to-float conversion takes place.
    /// </summary>
    [Eclr.Managed]
    unsafe public float ReadSingle (int zOffset) {float rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}
    [Eclr.Managed]
    unsafe public double ReadDouble (int zOffset) {double rval; ReadByteBuffer(zOffset, (byte*)&rval, 8); return rval;}

    /// <summary>
    /// Writers mirror the readers by passing the argument's own bytes by address with its width. A
    /// value written at an offset should be read back with a reader of the same width.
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
    /// WriteSingle(0, 1.0f) passes the four bytes of the IEEE 754 pattern for 1.0, not the integer
    /// 1.
    /// </summary>
    [Eclr.Managed]
    unsafe public void WriteSingle (int zOffset, float zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 4);}
    [Eclr.Managed]
    unsafe public void WriteDouble (int zOffset, double zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 8);}






    }


}
