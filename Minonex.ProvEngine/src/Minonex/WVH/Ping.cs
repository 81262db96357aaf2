using System;
using System.Net;							// DNS, IPEndPointt, IPHostEntry
using System.Net.Sockets;					// TransportType

namespace Minonex.WVH
{
	/// <summary>
	/// This program really just gives an example of how to use sockets.  
	/// As there are more than plenty implementations of ping avaiable online, I don't
	/// give it a propper description.
	/// </summary>
	internal class Ping
	{
		// Constants and classes
		private const int SOCKET_ERROR = -1;
		private const int ICMP_ECHO = 8;

		public class IcmpPacket 
		{
			public byte Type;
			public byte SubCode;
			public UInt16 CheckSum;
			public UInt16 Identifier;
			public UInt16 SequenceNumber;
			public byte[] Data;
		}

		// Public functions
		// PingHost
		public static bool PingHost(string strPingHost, int iPingBytes, uint lngPingCount, uint lngPingTimeout)
		{
			// Variables
			IPHostEntry ipSendHost;
			IPHostEntry ipReceiveHost;
			int iSocketError = 0;
			int iStartTime = 0;
			int iTicks = 0;
			uint lngPings = 0;
			Boolean blnEndlessLoop = false;
			Boolean blnRecc = false;

			// Create endpoints
			ipSendHost = null;

			try 
			{
				// Using the host name, we will attempt to connect
				ipSendHost = Dns.GetHostByName(strPingHost);
			}
			catch (Exception)
			{
				return false;
			}
			// Only the first resolved address is pinged.
			IPEndPoint ipIncomingEndpoint = new IPEndPoint(ipSendHost.AddressList[0], 0);
			EndPoint epIncomingEndPoint = (EndPoint)ipIncomingEndpoint;
			// ReceiveFrom overwrites this endpoint with each packet's sender.
			ipReceiveHost = Dns.GetHostByName(Dns.GetHostName());
			IPEndPoint ipReceiveEndpoint = new IPEndPoint(ipReceiveHost.AddressList[0], 0);
			EndPoint epReceiveEndpoint = (EndPoint)ipReceiveEndpoint;

			// Populate Icmp Packet with basic information
			int iTotalPacketSize = 0;
			IcmpPacket IcmpFormattedPacket = new IcmpPacket();
			IcmpFormattedPacket.Type = ICMP_ECHO;															// Type (8 for request)
			IcmpFormattedPacket.SubCode = 0;																// Code
			IcmpFormattedPacket.CheckSum = UInt16.Parse("0");												// To be done later...
			IcmpFormattedPacket.Identifier = UInt16.Parse("45");											// Identifier
			IcmpFormattedPacket.SequenceNumber = UInt16.Parse("0");											// Sequence
			IcmpFormattedPacket.Data = new byte[iPingBytes];												// Echo Request Data
			
			// Populate "Data" with int values because you may overflow otherwise.
			for (int intCounter = 0; intCounter < iPingBytes; intCounter++)
			{
				IcmpFormattedPacket.Data[intCounter] = Convert.ToByte(35);
			}
			// 8-byte ICMP header: type 1, code 1, checksum 2, identifier 2, sequence 2. For
			// example, 32 data bytes make a 40-byte packet.
			iTotalPacketSize = iPingBytes + 8;																// Calculate buffer size for serialization
			byte[] bytesSendPacket = new byte[iTotalPacketSize];													
			int iReturn = 0;
			iReturn = Serialize(IcmpFormattedPacket, bytesSendPacket, iTotalPacketSize, iPingBytes);		// Serialize packet into array of bytes
			
			// Make sure that there are no problems during serialization
			if (iReturn == SOCKET_ERROR)
			{
				return false;
			} 

			// Do a checksum of the headers.. for now its just lngPackets added...
			int iPacketToChecksum = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(iReturn) / 2));
			UInt16[] MyUInt16 = new UInt16[iPacketToChecksum];												// To be used for checksum calc
			int j = 0;
			for (int i = 0; i < MyUInt16.Length; i++)
			{
				// Words use machine byte order, as Serialize does. The one's-complement sum gives
				// a correct checksum in either byte order once it is written back the same way.
				MyUInt16[i] = (j + 1 < iReturn) ? BitConverter.ToUInt16(bytesSendPacket, j) : (UInt16)bytesSendPacket[j];
				j += 2;
			}
			// Computed while the packet's CheckSum field is still 0; the packet is then serialized
			// again with the result.
			IcmpFormattedPacket.CheckSum = CheckSum(MyUInt16);												// Put into the actual packet

			// Now that we have finished our checksum, lets serialize the whole lot into "realreal" array of bytes that can be sent
			byte[] SendPacketFinishedPacket = new byte[iTotalPacketSize];
			iReturn = Serialize(IcmpFormattedPacket, SendPacketFinishedPacket, iTotalPacketSize, iPingBytes);		// Serialize packet into array of bytes
			
			// Make sure that there are no problems during serialization
			if (iReturn == SOCKET_ERROR)
			{
				return false;
			}
			
			// Ping stuff, count... IF 0 then endless
			if  (lngPingCount == 0)
			{
				blnEndlessLoop = true;
			}

			// Ping Stats
			long lngStatPingsSent = 0;
			long lngStatPingsRecieved = 0;
			long lngTotalPingsTime = 0;
			int iMinPingTime = Int32.MaxValue;
			int iMaxPingTime = Int32.MinValue;

			// Loop through and do a ping
			do 
			{
				// Setup socket and timeouts
				Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.Icmp);
				// Timeouts are in milliseconds. Raw ICMP sockets need administrative rights on
				// Windows.
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, (int)lngPingTimeout);
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, (int)lngPingTimeout);
				Byte[] ReceiveBuffer = new Byte[65535];

				// Keep some timings about how quick we can ping or not...
				iStartTime = Environment.TickCount;
				lngStatPingsSent = lngStatPingsSent + 1;
				iSocketError = socket.SendTo(SendPacketFinishedPacket, iTotalPacketSize, 0, epIncomingEndPoint);

				// Make sure there are no errors
				if (iSocketError == SOCKET_ERROR)
				{
					return false;
				}
				
				// Wait until we receive correct response.. Continue returns to top of loop
				iReturn = 0;
				while (!blnRecc)
				{
					// Packets to recieve?  If so then wait...
					try 
					{
						// When the receive timeout expires this throws, and the ping counts as
						// failed.
						iReturn = socket.ReceiveFrom(ReceiveBuffer, 65535, 0, ref epReceiveEndpoint);
					}
					catch
					{
						blnRecc = false;
						return false;
					}

					// Error?
					if (iReturn == SOCKET_ERROR)
					{
						blnRecc = false;
						return false;
					}

					// If an echo reply with our identifier returned then all probably fine
					int iIcmpOffset = (ReceiveBuffer[0] & 0x0F) * 4;
					// Type 0 is an echo reply. The length test keeps the identifier bytes inside
					// the data received, and packets that fail the test are read past.
					if (iReturn > iIcmpOffset + 5 && ReceiveBuffer[iIcmpOffset] == 0 && BitConverter.ToUInt16(ReceiveBuffer, iIcmpOffset + 4) == IcmpFormattedPacket.Identifier)
					{
						blnRecc = true;
						// A matching reply that arrives after the timeout still fails, after a
						// one-second pause.
						iTicks = Environment.TickCount - iStartTime;

						// Send back a reply
						if (iTicks > lngPingTimeout)
						{
							blnRecc = false;
							System.Threading.Thread.Sleep(new TimeSpan(0, 0, 0, 0, 1000));
							return false;
						}
						else 
						{
							break;
						}
					}
				}

				// Common functions to both blnRecc and !blnRecc...
				// Set times etc...Put some timings at the end... doesn't wait before doing lngPings
				if (blnRecc)
				{
					lngStatPingsRecieved = lngStatPingsRecieved + 1;
					lngTotalPingsTime = lngTotalPingsTime + iTicks;
					
					// Do some min max stuff
					if (iTicks > iMaxPingTime)
					{
						iMaxPingTime = iTicks;
					}

					if (iTicks < iMinPingTime)
					{
						iMinPingTime = iTicks;
					}
				}

				// Common things when error or not
				lngPings = lngPings + 1;

				// Wait one second between sending out packets to avoid overloading...
				if ((blnRecc) && ((blnEndlessLoop) || (lngPings < lngPingCount)))
				{
					System.Threading.Thread.Sleep(new TimeSpan(0, 0, 0, 0, 1000));
				}

				// Close it off
				socket.Shutdown(SocketShutdown.Both);
				socket.Close();
			} while ((blnEndlessLoop) || (lngPings < lngPingCount));

			// Return if success, if none displayed it wouldn't get here anyways
			if (blnRecc) 
			{
				return true;
			}
			else 
			{
				return false;
			}
		}

		// Serialize
		public static int Serialize(IcmpPacket ThisPacket, Byte[] Buffer, int PacketSize, int PingData)
		{
			// Variables
			int iReturn = 0;
			// Returns bytes written, or SOCKET_ERROR when the total differs from PacketSize. A
			// Buffer too short makes Array.Copy throw instead.
			int iPacketUsed = 0;

			// Serialize the struct into a byte array
			byte[] Type = new byte[1];
			Type[0] = ThisPacket.Type;
			byte[] SubCode = new byte[1];
			SubCode[0] = ThisPacket.SubCode;
			Byte[] CheckSum = BitConverter.GetBytes(ThisPacket.CheckSum);
			Byte[] Identifier = BitConverter.GetBytes(ThisPacket.Identifier);
			Byte[] SequenceNumber = BitConverter.GetBytes(ThisPacket.SequenceNumber);
		
			// Copy the data in positional array format into the buffer
			Array.Copy(Type,0,Buffer,iPacketUsed,Type.Length);
			iPacketUsed += Type.Length;
			Array.Copy(SubCode,0,Buffer,iPacketUsed,SubCode.Length);
			iPacketUsed += SubCode.Length;
			Array.Copy(CheckSum,0,Buffer,iPacketUsed,CheckSum.Length);
			iPacketUsed += CheckSum.Length;
			Array.Copy(Identifier,0,Buffer,iPacketUsed,Identifier.Length);
			iPacketUsed += Identifier.Length;
			Array.Copy(SequenceNumber,0,Buffer,iPacketUsed,SequenceNumber.Length);
			iPacketUsed += SequenceNumber.Length;		
			Array.Copy(ThisPacket.Data, 0, Buffer, iPacketUsed, PingData);
			iPacketUsed += PingData;

			// Check for overflow
			if(iPacketUsed != PacketSize)
			{
				iReturn = SOCKET_ERROR;
				return iReturn;
			}
			iReturn = iPacketUsed;
			return iReturn;
		}
		
		// CheckSum
		public static UInt16 CheckSum(UInt16[] BufferToChecksum)
		{
			// Variables
			int checksum = 0;

			for (uint i = 0; i < BufferToChecksum.Length; i++)
			{
				checksum += Convert.ToInt32(BufferToChecksum[i]);
			}
			// Folds carries back into 16 bits, e.g. a sum of 0x12345 becomes 0x2346 and the result
			// is ~0x2346 = 0xDCB9. The second fold catches a carry made by the first.
			checksum = (checksum >> 16) + (checksum & 0XFFFF);
			checksum += (checksum >> 16);
			return (UInt16)(~checksum);
		}
	}
}
