/*
 * Turns the group configuration into per-group setup calls and reduces every typed value transfer
 * to one raw byte copy. Init passes each input group's array position, four param values and its
 * size field to InitInput, then does the same for output groups with InitOutput. The typed Read
 * and Write helpers differ only in the width they pass: 1, 2, 4 or 8 bytes, taken from or written
 * into a local value. ReadByteBuffer and WriteByteBuffer are the only paths by which bytes move.
 */
using System.Iec61131Lib;
using Eclr.Pcos;


namespace com.ixbeza.MotionWorksIEC.IODrv
{
    [Eclr.Native]
    [IODriver("SNIODrv")]
    public class ServoNetIODrv
    {
//    -----------------------------------------------
//    PUBLIC METHODS ------------------------
//    -----------------------------------------------
//
//  ctor()
//
    public ServoNetIODrv()
    {
    }

//  dtor()
    ~ServoNetIODrv()
    {
    }
//  -----------------------------------------------
//  Init(IOGroup[] in_array, IOGroup[] out_array)
//
    [Eclr.Managed]
    public void Init(IOGroup[] in_array, IOGroup[] out_array)
    {
	// Init the inputs
	    for (int i=0;  i < in_array.Length; i++)
	    {
            // param positions are fixed: 0 type, 1 net, 2 node and 3 offset, so every group needs
            // at least four param entries.
            ushort type    = in_array[i].param[0];
            ushort net     = in_array[i].param[1];
            ushort node    = in_array[i].param[2];
            ushort offset  = in_array[i].param[3];
            // size comes from the group itself rather than from param, and is kept as uint all the
            // way into InitInput.
            uint   sz      = in_array[i].size;

            InitInput(i, type, net, node, offset, sz);
	    }
	

	    // Outputs use their own index range starting at 0. Group 0 of the outputs is not the same
	    // group as input group 0.
	    for (int i=0; i < out_array.Length; i++)
	    {
            ushort type    = out_array[i].param[0];
            ushort net     = out_array[i].param[1];
            ushort node    = out_array[i].param[2];
            ushort offset  = out_array[i].param[3];
            uint   sz      = out_array[i].size;

            InitOutput(i, type, net, node, offset, sz);
	    }
    }

    private readonly Dictionary<int, Memory<byte>> inputs = new Dictionary<int, Memory<byte>>();
    private readonly Dictionary<int, Memory<byte>> outputs = new Dictionary<int, Memory<byte>>();
    private Memory<byte> group;

    protected void InitInput(int idx, ushort type, ushort  net, ushort node, ushort offset, uint sz)
    {
        inputs[idx] = IODevices.Memory($"SNIODrv {type} {net} {node}").AsMemory(offset);
    }

    protected void InitOutput(int idx, ushort type, ushort net, ushort node, ushort offset, uint sz)
    {
        outputs[idx] = IODevices.Memory($"SNIODrv {type} {net} {node}").AsMemory(offset);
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
    
    [Eclr.Managed]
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


    /// <summary>
    /// zOffset counts bytes. The typed helpers pass only the exact width of their value, so the
    /// copy must stop at zCount bytes to stay inside that local.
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
    /// The one byte is read as signed, so 0xFE gives -2 here and 254 from ReadByte.
    /// </summary>
    [Eclr.Managed]
    unsafe public sbyte ReadSByte (int zOffset) {sbyte rval; ReadByteBuffer(zOffset, (byte*)&rval, 1); return rval;}
    [Eclr.Managed]
    unsafe public short	ReadInt16 (int zOffset) {short rval; ReadByteBuffer(zOffset, (byte*)&rval, 2); return rval;}
    /// <summary>
    /// rval lives on the stack, so the pointer must not be kept after the call. The bytes are
    /// placed in native byte order, and no swapping happens in this helper.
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
    /// A double takes eight bytes, so ReadDouble at offset 4 covers bytes 4 to 11.
    /// </summary>
    [Eclr.Managed]
    unsafe public double ReadDouble (int zOffset) {double rval; ReadByteBuffer(zOffset, (byte*)&rval, 8); return rval;}

    /// <summary>
    /// Writers take the address of the by-value parameter, so only that copy's bytes are handed
    /// over, with the same widths the matching readers use.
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
    /// The float's IEEE 754 bit pattern is written as is, not a number converted to an integer.
    /// </summary>
    [Eclr.Managed]
    unsafe public void WriteSingle (int zOffset, float zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 4);}
    [Eclr.Managed]
    unsafe public void WriteDouble (int zOffset, double zValue) {WriteByteBuffer(zOffset, (byte*)&zValue, 8);}

    }


}
