/// <summary>
/// This file defines the AIODrv managed class used for all IO 
/// to and from CMC Analog IO OC modules inside the C# Motion Runtime.

/// </summary>


using System.Iec61131Lib;
using Eclr.Pcos;


namespace com.ixbeza.MotionWorksIEC.IODrv
{
/// <summary>
/// Analog IO driver implementation.
/// </summary>

    [IODriver("AIODrv")]
    [Eclr.Native]
    public class AnalogIODrv
    {
//    -----------------------------------------------
//    PUBLIC METHODS ------------------------
//    -----------------------------------------------
//
//  ctor()
//
    public AnalogIODrv()
    {
    }

//  dtor()
    ~AnalogIODrv()
    {
    }
//  -----------------------------------------------
//  Init(IOGroup[] in_array, IOGroup[] out_array)
//
    [Eclr.Managed]
    public void Init(IOGroup[] in_array, IOGroup[] out_array)
    {
	    // Each input group goes to InitInput under its array position, so groups keep their
	    // configured order. An empty array makes no calls, and a null one throws at Length.
	    for (int i=0;  i < in_array.Length; i++)
	    {
            // Three param values are read per group in fixed order as type, id and count, so each
            // group needs at least three of them. The group's size field is not read by this
            // driver.
            ushort type = in_array[i].param[0];
            ushort id = in_array[i].param[1];
            ushort count = in_array[i].param[2];
            InitInput(i, type, id, count);
	    }
	
	    // Outputs are counted from 0 again, independent of the inputs. With two input groups and
	    // one output group, InitInput receives idx 0 and 1, and InitOutput receives idx 0.
	    for (int i=0; i < out_array.Length; i++)
	    {
            ushort type = out_array[i].param[0];
            ushort id = out_array[i].param[1];
            ushort count = out_array[i].param[2];
            InitOutput(i, type, id, count);
	    }
    }

    private readonly Dictionary<int, Memory<byte>> inputs = new Dictionary<int, Memory<byte>>();
    private readonly Dictionary<int, Memory<byte>> outputs = new Dictionary<int, Memory<byte>>();
    private Memory<byte> group;

    protected void InitInput(int idx, ushort type, ushort id, ushort count)
    {
        inputs[idx] = IODevices.Memory($"AIODrv {type} {id}");
    }

    protected void InitOutput(int idx, ushort type, ushort id, ushort count)
    {
        outputs[idx] = IODevices.Memory($"AIODrv {type} {id}");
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
    

    [Eclr.Managed]
    public	void	EndReadGroup()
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
    public void		EndWriteAll()
    {}

    [Eclr.Managed]
    public void		EndWriteGroup()
    {}

    public void		BeginReadGroup(int zIndex)
    {
        group = inputs[zIndex];
    }
    
    public void		BeginWriteGroup(int zIndex)
    {
        group = outputs[zIndex];
    }


    /// <summary>
    /// Every typed reader calls this with a width of 1, 2, 4 or 8 matching its type, and the target
    /// is always a single local value of that size.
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
    /// Reads the same single byte as ReadByte but sign-extends it, so 0x80 becomes -128 rather than
    /// 128.
    /// </summary>
    [Eclr.Managed]
    unsafe public sbyte ReadSByte (int zOffset) {sbyte rval; ReadByteBuffer(zOffset, (byte*)&rval, 1); return rval;}
    [Eclr.Managed]
    unsafe public short	ReadInt16 (int zOffset) {short rval; ReadByteBuffer(zOffset, (byte*)&rval, 2); return rval;}
    /// <summary>
    /// The pointer refers to a stack local and is valid only until this call returns. The bytes are
    /// copied in native order with no swap.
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
    /// Eight bytes are needed here, so offset 16 fills rval from bytes 16 to 23 and reinterprets
    /// them as a double.
    /// </summary>
    [Eclr.Managed]
    unsafe public float ReadSingle (int zOffset) {float rval; ReadByteBuffer(zOffset, (byte*)&rval, 4); return rval;}
    [Eclr.Managed]
    unsafe public double ReadDouble (int zOffset) {double rval; ReadByteBuffer(zOffset, (byte*)&rval, 8); return rval;}

    /// <summary>
    /// Each writer takes the address of its own parameter copy and passes that type's width. The
    /// caller's variable is not touched, and WriteByteBuffer must finish with the bytes before
    /// returning.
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
    /// The float is written as its raw IEEE 754 bits. Reading the same offset back with ReadInt32
    /// yields those bits as an integer, not the rounded number.
    /// </summary>
    [Eclr.Managed]
    unsafe public void WriteSingle (int zOffset, float zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 4);}
    [Eclr.Managed]
    unsafe public void WriteDouble (int zOffset, double zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 8);}

    }


}
