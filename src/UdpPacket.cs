using System.Collections.Generic;

/// <summary>
/// 本体から届くJPEGパケットを1フレームに組み立てる。
/// One packet is 1028 bytes: 1024 payload bytes, 0xFF, a marker (0xDA start, 0xDD middle, 0xD9 end)
/// and a big-endian sequence number counting from 0 at the start packet.
/// </summary>
public class UdpPacket
{
	private const int PayloadSize = 1024;

	private List<byte> _frame = new List<byte>();
	private int _index = 0;

	/// <summary>
	/// Adds one packet. Returns the whole frame on its end packet, null while the frame is still
	/// incomplete (or for a packet too short to read), and a one-byte array when the packet breaks
	/// the sequence: the partial frame is dropped and the next start packet begins again.
	/// </summary>
	public byte[] setPacket(byte[] data, int length)
	{
		if (length < PayloadSize + 4)
		{
			return null;
		}
		byte marker = data[PayloadSize + 1];
		int sequence = (data[PayloadSize + 2] << 8) + data[PayloadSize + 3];
		if (data[PayloadSize] != 0xff)
		{
			return breakFrame();
		}
		switch (marker)
		{
			case 0xda:	// start
				_frame.Clear();
				_index = 0;
				break;
			case 0xdd:	// middle
			case 0xd9:	// end
				// Continues only a frame already begun.
				if (_frame.Count == 0)
				{
					return breakFrame();
				}
				_index++;
				break;
			default:
				return breakFrame();
		}
		if (sequence != _index)
		{
			return breakFrame();
		}
		for (int i = 0; i < PayloadSize; i++)
		{
			_frame.Add(data[i]);
		}
		if (marker != 0xd9)
		{
			return null;
		}
		byte[] frame = _frame.ToArray();
		_frame.Clear();
		return frame;
	}

	private byte[] breakFrame()
	{
		_frame.Clear();
		return new byte[1];
	}
}
