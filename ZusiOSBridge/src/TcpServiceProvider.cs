/*
 * Base for the per-connection handlers that TcpServer calls. Since the server clones the provider
 * for every client, the default Clone throws and each derived class must override it.
 */
using System;

namespace ZusiOSBridge
{
    /// <summary>
    /// Abstrakter Diensteanbieter für eine TCP-Schnittstelle
    /// </summary>
    public abstract class TcpServiceProvider : ICloneable
    {
        public abstract void OnAcceptConnection(ConnectionState state);
        public abstract void OnReceiveData(ConnectionState state);
        public abstract void OnDropConnection(ConnectionState state);
        public virtual Object Clone()
        {
            throw new Exception("Derived classes must override Clone method.");
        }
    }
}
