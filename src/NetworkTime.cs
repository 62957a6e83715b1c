using System;
using System.Net;
using System.Net.Sockets;

public class NetworkTime
{
    public static bool isServerTime = false;
    public static DateTime storedTime = DateTime.UtcNow;

    public static DateTime GetUtcTime()
    {
        // Queries again when the stored date differs from today's UTC date or the last read
        // failed. Otherwise the instant read earlier is returned unchanged.
        if (NetworkTime.storedTime.Date != DateTime.UtcNow.Date || !NetworkTime.isServerTime)
        {
            GetServerTime();
        }

        return NetworkTime.storedTime;
    }

    /// <summary>
    /// Gets the current Dates and Time from the Internet
    /// </summary>

    public static void GetServerTime()
    {
        //NTP message size (RFC 2030)
        byte[] ntpData = new byte[48];

        //Setting the Leap Indicator, Version Number and Mode values
        ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

        // Any DNS, socket or timeout failure falls back to device UTC with isServerTime false, so
        // the next call retries.
        try
        {
            //The UDP port number assigned to NTP is 123
            IPEndPoint ipEndPoint = new IPEndPoint(Dns.GetHostEntry("pool.ntp.org").AddressList[0], 123);

            //NTP uses UDP
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            // On UDP, Connect only sets the default peer for Send and Receive.
            socket.Connect(ipEndPoint);

            //Stops code hang if NTP is blocked
            socket.ReceiveTimeout = 1000;

            socket.Send(ntpData);
            socket.Receive(ntpData);
            socket.Close();
            //Offset to get to the "Transmit Timestamp" field (time at which the reply 
            //departed the server for the client, in 64-bit timestamp format."
            const byte serverReplyTime = 40;

            //Get the seconds part
            ulong intPart = BitConverter.ToUInt32(ntpData, serverReplyTime);

            //Get the seconds fraction
            ulong fractPart = BitConverter.ToUInt32(ntpData, serverReplyTime + 4);

            //Convert From big-endian to little-endian
            intPart = SwapEndianness(intPart);
            fractPart = SwapEndianness(fractPart);

            // Milliseconds are seconds * 1000 plus fraction * 1000 / 2^32. For example, seconds
            // 3,900,000,000 and fraction 0x80000000 give 3,900,000,000,500. The fraction is below
            // 2^32, so the product fits in a ulong.
            var milliseconds = (intPart * 1000ul + (fractPart * 1000ul) / 0x100000000ul);

            //**UTC** time
            var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

            NetworkTime.isServerTime = true;
            NetworkTime.storedTime = networkDateTime;
        }
        catch
        {
            NetworkTime.isServerTime = false;
            NetworkTime.storedTime = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Reverses the four low bytes, so 0x11223344 becomes 0x44332211. NTP sends big-endian values,
    /// and BitConverter reads in host order, which this assumes is little-endian.
    /// </summary>
    static uint SwapEndianness(ulong x)
    {
        return (uint)(((x & 0x000000ff) << 24) +
                       ((x & 0x0000ff00) << 8) +
                       ((x & 0x00ff0000) >> 8) +
                       ((x & 0xff000000) >> 24));
    }
}
