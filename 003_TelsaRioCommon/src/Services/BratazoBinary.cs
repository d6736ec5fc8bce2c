/*
 * Packs and unpacks a binary message made of a fixed 24-byte header followed by a raw payload. The
 * header holds six unsigned 32-bit fields at offsets 0, 4, 8, 12, 16 and 20, stored little-endian
 * by the static SetUInt and GetUInt helpers. The minor field is converted through OBMinorHelper
 * with the caller's protocol version, both when writing and when reading. GetBytesToSend writes
 * the payload length into the header before serializing, and the byte-array constructor reads that
 * length back to cut the payload out of the buffer.
 */
using System;
using TelsaRio.Common.Common.Model;

namespace TelsaRio.Common.Services
{
	public class BratazoBinary
	{
		public Header header {set;get;}
		public Payload payload {set;get;}
		
		/// <summary>
		/// Builds a buffer of 24 header bytes plus the payload and overwrites header.payloadLength,
		/// so the sent length matches the payload; header must be set. A 10-byte payload gives a
		/// 34-byte buffer with 10 stored at offset 20.
		/// </summary>
		public byte[] GetBytesToSend(uint protocolVersion)
		{
			if(payload==null)
				payload=new Payload();
			
			var bb=new byte[24+payload.payloadData.Length];

			header.payloadLength=(uint)payload.payloadData.Length;

			SetUInt(bb,0,header.magic);
			SetUInt(bb,4,header.major);
			SetUInt(bb,8,(uint)OBMinorHelper.ToInt(header.minor, protocolVersion));
			SetUInt(bb,12,header.user1);
			SetUInt(bb,16,header.user2);
			SetUInt(bb,20,header.payloadLength);
			
			SetBlob(bb,24,payload.payloadData);
			
			return bb;
		}
		
		public BratazoBinary (Header header)
		{
			this.header=header;
		}
		
		public BratazoBinary (Header header, byte[] payload)
		{
			this.payload=new Payload();
			this.header=header;
			this.payload.payloadData=payload;
		}
		
		/// <summary>
		/// Parses a received buffer, reading the header first and then payloadLength bytes from
		/// offset 24; GetBlob throws ArgumentOutOfRangeException if that length runs past the end
		/// of the buffer.
		/// </summary>
		public BratazoBinary (byte[] binary, uint protocolVersion)
		{
			payload=new Payload();
			header=GetHeader(binary, protocolVersion);
			payload.payloadData=GetBlob(binary,24, header.payloadLength);
		}
		
		/// <summary>
		/// Reads the six header fields from offsets 0 to 23, so the buffer must hold at least 24
		/// bytes or the array indexing throws.
		/// </summary>
		public static Header GetHeader(byte[] binary, uint protocolVersion)
		{
			return new Header() {magic=GetUInt(binary,0), 
				major=GetUInt(binary,4),
				minor=OBMinorHelper.FromInt((int)GetUInt(binary,8), protocolVersion),  
				user1=GetUInt(binary,12), 	
				user2=GetUInt(binary,16), 	
				payloadLength=  GetUInt(binary,20), 	};
		}

	
		/// <summary>
		/// Splitters used by SetInt and SetUInt; each cast keeps only the low 16 or 8 bits of the
		/// shifted value.
		/// </summary>
		public static ushort HiWord(uint x) {return (ushort)((x)>>16);}
	    public static ushort LoWord(uint x) {return (ushort)((x));}
	    public static byte HiByte(ushort x) {return (byte)((x)>>8);}
	    public static byte LoByte(ushort x) {return (byte)((x));}

	    public static ushort BytesToUShort(byte b1, byte b2){return (ushort)((b1<<8)+(b2));}
        public static short BytesToShort(byte b1, byte b2){return (short)((b1<<8)+(b2));}
	    /// <summary>
	    /// b1 is the most significant byte, so 0x12, 0x34, 0x56, 0x78 gives 0x12345678.
	    /// </summary>
	    public static uint BytesToUInt(byte b1, byte b2,  byte b3,  byte b4){return (uint)((b1<<24)+(b2<<16)+(b3<<8)+(b4));}
        public static int BytesToInt(byte b1, byte b2, byte b3, byte b4) { return (b1 << 24) + (b2 << 16) + (b3 << 8) + (b4); }

	    /// <summary>
	    /// Little-endian read: the byte at offset+3 is the most significant, so the bytes 04 03 02
	    /// 01 yield 0x01020304.
	    /// </summary>
	    public static uint GetUInt(byte[] m_Stream,uint offset) 
	    {
	        return BytesToUInt(m_Stream[offset+3],m_Stream[offset+2],m_Stream[offset+1],m_Stream[offset+0]);
	    }

	    public static int GetInt(byte[] m_Stream, uint offset)
	    {
	        return BytesToInt(m_Stream[offset + 3], m_Stream[offset + 2], m_Stream[offset + 1], m_Stream[offset + 0]);
	    }
		
	    /// <summary>
	    /// Reads a 4-byte little-endian byte count at offset, then that many UTF-8 bytes from
	    /// offset+4; a count of zero gives an empty string.
	    /// </summary>
	    public static string GetString( byte[] m_Stream, uint offset) 
	    {
	        uint size=GetUInt(m_Stream,offset);
	        string temp=string.Empty;
		
	        if(size>0)
	        {
	            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
	            temp=encoding.GetString(m_Stream,(int)offset+4, (int)size);
	        }
	        return temp;
	    }
	
	    /// <summary>
	    /// Returns an empty array rather than null when length is zero. The sum is checked as ulong
	    /// so a huge length cannot wrap: offset 24 plus length 0xFFFFFFF0 would wrap to 8 as a uint
	    /// and pass the check.
	    /// </summary>
	    public static byte[] GetBlob(byte[] m_Stream,uint offset, uint length )
	    {
	        byte[] temp=null;
	        if(length>0)
	        {
	            if((ulong)offset+length>(ulong)m_Stream.Length)
	                throw new ArgumentOutOfRangeException(nameof(length));
	            temp=new byte[length];
	            Array.Copy(m_Stream,offset,temp,0,length);
	        }
	        else temp=new byte[0];
	        return temp;
	    }

	    public static void SetInt(byte[] m_Stream, uint offset, int value)
	    {
	        m_Stream[offset+3]=HiByte(HiWord((uint)value));
	        m_Stream[offset+2]=LoByte(HiWord((uint)value));
	        m_Stream[offset+1]=HiByte(LoWord((uint)value));
	        m_Stream[offset+0]=LoByte(LoWord((uint)value));

	    }
        /// <summary>
        /// Inverse of GetUInt: 0x01020304 is written as 04 03 02 01 starting at offset.
        /// </summary>
        public static void SetUInt(byte[] m_Stream, uint offset, uint value)
        {
            m_Stream[offset + 3] = HiByte(HiWord(value));
            m_Stream[offset + 2] = LoByte(HiWord(value));
            m_Stream[offset + 1] = HiByte(LoWord(value));
            m_Stream[offset + 0] = LoByte(LoWord(value));

        }
	    /// <summary>
	    /// Writes the UTF-8 byte count and then the bytes, the layout GetString reads. For "abc" it
	    /// writes 3 at offset and the text at offset+4, using 7 bytes; the caller must size the
	    /// buffer.
	    /// </summary>
	    public static void SetString(byte[] m_Stream, uint offset, string value)
	    {
            uint size = GetStringSize(value) - 4;
            SetUInt(m_Stream, offset, size);

            if (size > 0)
            {
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                Array.Copy(encoding.GetBytes(value), 0, m_Stream, offset + 4, size);
            }
	    }

	    /// <summary>
	    /// Copies the raw bytes only, with no length prefix; in a message the length is carried by
	    /// the header's payloadLength.
	    /// </summary>
	    public static void SetBlob(byte[] m_Stream, uint offset, byte[] value)
	    {
	        uint size=(uint)value.Length;
	        if(size>0)
	        {
	            Array.Copy(value,0,m_Stream,offset,size);
	        }
	    }
		
	    /// <summary>
	    /// The result includes the 4-byte length prefix, so it is the space SetString needs, for
	    /// example 7 for "abc".
	    /// </summary>
	    public static uint GetStringSize(string value)
	    {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

		    byte[] temp=encoding.GetBytes(value);
		
		    return (uint)(temp.Length+4);
	    }

        public static byte[] StringToBytes(string value)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

            return encoding.GetBytes(value);
        }

	    public static string BytesToString( byte[] bytes) 
	    {
		    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

            return encoding.GetString(bytes, 0, bytes.Length);
	    }
		
	}
}
