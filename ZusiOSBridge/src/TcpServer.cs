/*
 * Accepts TCP clients on an IPv4 port and hands each one to its own clone of a TcpServiceProvider.
 * Accepting runs as a chain of BeginAccept calls, with each callback starting the next. Every
 * accepted client is announced to its provider on the thread pool and then polled with zero-byte
 * receives. Each completion either drops the client when nothing is waiting, or lets the provider
 * read and then re-arms. Locking on this instance keeps _connections and _listener consistent
 * across the accept callback, Stop, DropConnection and NotifyClients.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;

namespace ZusiOSBridge
{
    public class TcpServer : IDisposable
    {
        private int _port;
        private Socket _listener;
        private TcpServiceProvider _provider;
        private ArrayList _connections;
        /// <summary>
        /// Clients beyond this count are sent a busy message and closed at once.
        /// </summary>
        private int _maxConnections = 10;
        private String _startError;

        /// <summary>
        /// Created once in the constructor and reused for every asynchronous call.
        /// </summary>
        private AsyncCallback ConnectionReady;
        private WaitCallback AcceptConnection;
        private AsyncCallback ReceivedDataReady;

        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string StartError
        {
            get {
                return _startError;
            }
        }

        public TcpServer (TcpServiceProvider provider, int port)
        {
            _provider = provider;
            _port = port;
            _listener = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
            _connections = new ArrayList();

            ConnectionReady = new AsyncCallback(ConnectionReady_Handler);
            AcceptConnection = new WaitCallback(AcceptConnection_Handler);
            ReceivedDataReady = new AsyncCallback(ReceivedDataReady_Handler);
        }

        ~TcpServer() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (disposing) {
                if (_listener != null) {
                    _listener.Dispose();
                    _listener = null;
                }
            }
        }

        /// <summary>
        /// Sends the command as a 4-byte value only. GetBuffer may be longer than the data, so the
        /// count comes from ms.Length. The lock keeps clients from joining or leaving meanwhile.
        /// </summary>
        public void NotifyClients(BridgeCommands cmd, params object[] args) {
            using (MemoryStream ms = new MemoryStream(1024)) {
                BinaryWriter writer = new BinaryWriter(ms);
                // BinaryWriter writes the int little-endian, the byte order that
                // ConnectionState.ReadInt decodes.
                writer.Write((int)cmd);
                byte[] buffer = ms.GetBuffer();
                lock (this) {
                    foreach (ConnectionState st in _connections) {
                        st.Write(buffer, 0, (int)ms.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Binds to every local IPv4 address. On failure it returns false and StartError holds the
        /// exception text; on success StartError is cleared.
        /// </summary>
        public bool Start()
        {
            try
            {
                _listener.Bind(new IPEndPoint(IPAddress.Any,_port));
                _listener.Listen(100);
                _listener.BeginAccept(ConnectionReady,null);

                _startError = null;
                return true;
            }
            catch (Exception ex)
            {
                _startError = ex.ToString();
                return false;
            }
        }

        public void Stop()
        {
            lock (this)
            {
                // Nulling _listener under the lock makes the accept callback, which the close
                // completes, return without re-arming.
                _listener.Close();
                _listener = null;

                foreach(ConnectionState state in _connections)
                {
                    try {
                        // Each provider is told before its socket closes; its exceptions are
                        // swallowed so the remaining clients are still closed.
                        state.OnDropConnection();
                    }
                    catch {}
                    state.ShutdownAndClose();
                }
                _connections.Clear();
            }
        }

        private void ConnectionReady_Handler(IAsyncResult ar)
        {
            lock (this)
            {
                // Skips the callback once Stop has run.
                if (_listener == null) return;

                // A failed accept, or a refused client that is already gone, is only logged.
                try
                {
                    Socket conn = _listener.EndAccept(ar);

                    if (_connections.Count >= _maxConnections)
                    {
                        string msg = "SE001: server busy";
                        conn.Send(Encoding.UTF8.GetBytes(msg),0,msg.Length,SocketFlags.None);
                        conn.Shutdown(SocketShutdown.Both);
                        conn.Close();
                    }
                    else
                    {
                        // Each client gets its own Clone of the provider, which is why providers
                        // must override Clone.
                        ConnectionState state = new ConnectionState(conn,this,(TcpServiceProvider)_provider.Clone());
                        _connections.Add(state);

                        // OnAcceptConnection runs on the thread pool, so a slow provider neither
                        // holds the lock nor delays the next accept.
                        ThreadPool.QueueUserWorkItem(AcceptConnection,state);
                    }
                }
                catch (SocketException ex)
                {
                    Log.Error(ex.ToString());
                }
                // Re-armed whether or not this accept succeeded, keeping one accept pending while
                // the listener is open.
                _listener.BeginAccept(ConnectionReady,null);
            }
        }

        private void AcceptConnection_Handler(object state)
        {
            ConnectionState cs = state as ConnectionState;
            try {
                cs.Provider.OnAcceptConnection(cs);
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
            // The provider may close the client while accepting, in which case no receive is
            // started.
            if (cs.Connected)
            {
                cs.BeginReceive(SocketFlags.None,ReceivedDataReady,cs);
            }
        }

        private void ReceivedDataReady_Handler(IAsyncResult ar)
        {
            ConnectionState cs = ar.AsyncState as ConnectionState;
            // With a zero-length buffer, EndReceive carries no data, so the bytes still waiting
            // decide: none means the peer closed.
            cs.EndReceive(ar);
            if (cs.AvailableData == 0)
            {
                DropConnection(cs);
            }
            else
            {
                try
                {
                    cs.OnReceiveData();
                }
                catch(Exception ex)
                {
                    Log.Error(ex.ToString());
                }
                // Re-armed only while connected, so a provider that ends the connection also ends
                // the receive chain.
                if (cs.Connected)
                {
                    cs.BeginReceive(SocketFlags.None,ReceivedDataReady,cs);
                }
            }
        }

        /// <summary>
        /// Repeat calls do no harm, because the close does nothing once the socket is null and the
        /// removal is checked. The provider's OnDropConnection is not called here.
        /// </summary>
        internal void DropConnection(ConnectionState st)
        {
            lock (this)
            {
                st.ShutdownAndClose();
                if(_connections.Contains(st)) _connections.Remove(st);
            }
            Log.Info("connection dropped");
        }
    }
}
