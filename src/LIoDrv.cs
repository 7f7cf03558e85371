/*
 * Hands every input and output group's configuration to per-group setup and routes each typed
 * value transfer through a single byte-copy method for each direction. Init reads four param
 * values and the size field from each group and calls InitInput for inputs, then InitOutput for
 * outputs, each with the group's array position. The typed readers fill a local of 1, 2, 4 or 8
 * bytes through ReadByteBuffer and return it. The writers pass their argument's bytes to
 * WriteByteBuffer in the same widths.
 */
using System.Iec61131Lib;
using Eclr.Pcos;


namespace com.ixbeza.MotionWorksIEC.IODrv
{
    [Eclr.Native]
    [IODriver("LIODrv")]
    public class LIODrv
    {
//    -----------------------------------------------
//    PUBLIC METHODS ------------------------
//    -----------------------------------------------
//
//  ctor()
//
    public LIODrv()
    {
    }

//  dtor()
    ~LIODrv()
    {
    }
//  -----------------------------------------------
//  Init(IOGroup[] in_array, IOGroup[] out_array)
//
    [Eclr.Managed]
    public void Init(IOGroup[] in_array, IOGroup[] out_array)
    {
	    // Input groups are processed in array order, and idx is their position in in_array. An
	    // empty array makes no calls, and a null array throws at Length.
	    for (int i=0; i < in_array.Length; i++)
	    {
            // param holds type, rack, slot and offset at positions 0 to 3, so each group must
            // supply at least four values.
            ushort type    = in_array [i].param[0];
            ushort rack    = in_array [i].param[1];
            ushort slot    = in_array [i].param[2];
            ushort offset  = in_array [i].param[3];
            // The group's size field is passed as a uint alongside the param values rather than
            // taken from param.
            uint   size    = in_array [i].size;
            InitInput(i, type, rack, slot, offset, size);
	    }
	
	    // Output idx values start again at 0, so an input and an output group can share an idx.
	    for (int i=0; i < out_array.Length; i++)
	    {
            ushort type    = out_array[i].param[0];
            ushort rack    = out_array[i].param[1];
            ushort slot    = out_array[i].param[2];
            ushort offset  = out_array[i].param[3];
            uint   size    = out_array[i].size;

            InitOutput(i, type, rack, slot, offset, size);
	    }

    }

    private readonly Dictionary<int, Memory<byte>> inputs = new Dictionary<int, Memory<byte>>();
    private readonly Dictionary<int, Memory<byte>> outputs = new Dictionary<int, Memory<byte>>();
    private Memory<byte> group;

    protected void InitInput(int idx, ushort type, ushort rack, ushort slot, ushort offset, uint sz)
    {
        inputs[idx] = IODevices.Memory($"LIODrv {type} {rack} {slot}").AsMemory(offset);
    }

    protected void InitOutput(int idx, ushort type, ushort rack, ushort slot, ushort offset, uint sz)
    {
        outputs[idx] = IODevices.Memory($"LIODrv {type} {rack} {slot}").AsMemory(offset);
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
    { }
    

    [Eclr.Managed]
    public	void	EndReadGroup()
    { }
    // -----------------------------------------------
    //  BeginWriteAll()
    //
    [Eclr.Managed]
    public void BeginWriteAll()
    { }
    
    // -----------------------------------------------
    //  EndWriteAll()
    //
    //  
    [Eclr.Managed]
    public void		EndWriteAll()
    { }
    
    [Eclr.Managed]
    public void		EndWriteGroup()
    { }

    public void		BeginReadGroup(int zIndex)
    {
        group = inputs[zIndex];
    }
    
    public void		BeginWriteGroup(int zIndex)
    {
        group = outputs[zIndex];
    }


    /// <summary>
    /// Called by every typed reader with zCount equal to sizeof the target type, which bounds how
    /// many bytes may be written at pBuffer.
    /// </summary>
    unsafe public void ReadByteBuffer(int zOffset, byte* pBuffer, int zCount)
    {
        group.Span.Slice(zOffset, zCount).CopyTo(new Span<byte>(pBuffer, zCount));
    }

    /// <summary>
    /// Receives the address of a writer's parameter copy, valid only until this method returns.
    /// </summary>
    unsafe public void WriteByteBuffer(int zOffset, byte* pBuffer, int zCount)
    {
        new Span<byte>(pBuffer, zCount).CopyTo(group.Span.Slice(zOffset));
    }

    /// <summary>
    /// The byte is interpreted as signed: 0xFF reads as -1, while ReadByte would give 255.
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
    /// Four bytes starting at zOffset are copied into rval in native byte order, so offset 12
    /// covers bytes 12 to 15.
    /// </summary>
    [Eclr.Managed]
    unsafe public uint ReadUInt32 (int zOffset) {uint rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}

    [Eclr.Managed]
    unsafe public float ReadSingle (int zOffset) {float rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}
    [Eclr.Managed]
    unsafe public double ReadDouble (int zOffset) {double rval; ReadByteBuffer(zOffset, (byte*)&rval, 8); return rval;}

    /// <summary>
    /// Each writer passes the address of its own parameter and that type's width, mirroring the
    /// readers byte for byte.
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
    /// WriteSingle stores the four IEEE 754 bytes of the float. Reading them back with ReadUInt32
    /// yields the bit pattern, not the value.
    /// </summary>
    [Eclr.Managed]
    unsafe public void WriteSingle (int zOffset, float zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 4);}
    [Eclr.Managed]
    unsafe public void WriteDouble (int zOffset, double zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 8);}

    }


}
