/*
 * Wraps one accepted socket together with the server that owns it and the provider clone that
 * serves it. The server arms BeginReceive with a zero-length buffer only to learn that data or a
 * close is pending. The provider then pulls the bytes itself through Read, ReadInt and ReadString,
 * and answers through Write. ShutdownAndClose nulls the socket, after which AvailableData,
 * Connected and RemoteEndPoint report 0, false and null.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using log4net;

namespace ZusiOSBridge
{
    public class ConnectionState
    {
        private Socket _conn;
        private byte[] _buffer;
        private TcpServer _server;
        private TcpServiceProvider _provider;
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public int AvailableData
        {
            get
            {
                return _conn != null ? _conn.Available : 0;
            }
        }
        public bool Connected {
            get {
                return (_conn != null ? _conn.Connected : false);
            }
        }
        public Socket Connection {
            get {
                return _conn;
            }
        }
        public TcpServiceProvider Provider {
            get {
                return _provider;
            }
        }
        public EndPoint RemoteEndPoint
        {
            get {
                return (_conn != null ? _conn.RemoteEndPoint : null);
            }
        }
        public TcpServer Server {
            get {
                return _server;
            }
        }

        public ConnectionState(Socket sock, TcpServer server, TcpServiceProvider provider)
        {
            _conn = sock;
            _server = server;
            _provider = provider;
            _buffer = new byte[4];
        }

        public IAsyncResult BeginReceive(SocketFlags socketFlags, AsyncCallback callback, Object state)
        {
            // Zero bytes are requested, so completion only signals readiness and the data stay in
            // the socket for Read; _buffer is never filled.
            return _conn.BeginReceive(_buffer, 0, 0, socketFlags, callback, state);
        }

        public int EndReceive(IAsyncResult ar)
        {
            return (_conn!=null ? _conn.EndReceive(ar) : 0);
        }

        public void ShutdownAndClose() {
            if (_conn != null) {
                _conn.Shutdown(SocketShutdown.Both);
                _conn.Close();
                _conn.Dispose();
                _conn = null;
            }
        }
        public void OnDropConnection() {
            _provider.OnDropConnection(this);
        }
        public void OnReceiveData() {
            _provider.OnReceiveData(this);
        }
        /// <summary>
        /// Returns 0 when nothing is waiting and on any exception, including after ShutdownAndClose
        /// has nulled the socket; Receive may hand back fewer than count bytes.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count) {
            try {
                return (_conn.Available > 0 ? _conn.Receive(buffer, offset, count, SocketFlags.None) : 0);
            } catch {
                return 0;
            }
        }
        /// <summary>
        /// Decodes four bytes as a little-endian integer: bytes 01 00 00 00 give 1, and FF FF FF FF
        /// give -1 through the cast. Fewer than four bytes throws InsufficientDataException, and
        /// the bytes already received are consumed.
        /// </summary>
        public int ReadInt() {
            byte[] bytes = new byte[4];

            if (Read(bytes, 0, 4) == 4) {
                UInt32 l1 = bytes[3],
                       l2 = bytes[2],
                       l3 = bytes[1],
                       l4 = bytes[0];
                return (int)(l1 << 24 | l2 << 16 | l3 << 8 | l4);
            } else {
                throw new InsufficientDataException();
            }
        }
        /// <summary>
        /// Checks stringLen against the bytes already waiting before reading, so a string that has
        /// not fully arrived throws instead of blocking; the length counts UTF-8 bytes, not
        /// characters.
        /// </summary>
        public String ReadString(int stringLen) {
            if (stringLen < 0 || stringLen > AvailableData) {
                throw new InsufficientDataException("Not enough bytes in stream");
            }
            byte[] bytes = new byte[stringLen];
            if (Read(bytes, 0, stringLen) == stringLen) {
                return Encoding.UTF8.GetString(bytes);
            } else {
                throw new InsufficientDataException("Not enough bytes in stream");
            }
        }
        /// <summary>
        /// Sends synchronously; any failure, including a closed socket, is reported as false rather
        /// than thrown.
        /// </summary>
        public bool Write(byte[] buffer, int offset, int count) {
            try {
                _conn.Send (buffer, offset, count, SocketFlags.None);
                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// Only removes the connection through the server; unlike TcpServer.Stop, it does not call
        /// the provider's OnDropConnection.
        /// </summary>
        public void EndConnection()
        {
            if (_conn != null && _conn.Connected) {
                _server.DropConnection(this);
            }
        }
    }
}
