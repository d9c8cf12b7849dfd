/*
 * Runs the bridge as a Windows service. OnStart creates a BridgeServer and starts it, OnStop stops
 * that server and then shuts down SoundPlayer, and Dispose releases the components container and
 * the server. All three share the _server field and check it for null, so stopping or disposing
 * before any start leaves the server untouched.
 */
using System;
using System.ServiceProcess;
using System.Timers;
using log4net;
using System.Reflection;



namespace ZusiOSBridge
{
    public class ZusiOSBridge : ServiceBase
    {
        public ZusiOSBridge()
        {
            InitializeComponent();
        }

        static private readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Kept even when Start fails, so a later OnStart does not create or start another server.
        /// </summary>
        BridgeServer _server;

        /// <summary>
        /// The server is created only once. Errors are logged instead of thrown, so the service
        /// still reports started.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Log.Info("start ZusiOSBridge service ...");
            try
            {
                if (_server == null)
                {
                    _server = new BridgeServer();
                    if (!_server.Start())
                    {
                        Log.Error(_server.StartError);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
            }
        }

        protected override void OnStop()
        {
            Log.Info("stop ZusiOSBridge service ...");
            // Without a server, SoundPlayer.Exit is skipped as well.
            if (_server != null)
            {
                try
                {
                    _server.Stop();
                    // Runs only if Stop succeeded, because an exception skips it.
                    SoundPlayer.Exit();
                }
                catch (Exception e)
                {
                    Log.Error(e.ToString());
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The server is disposed here even if OnStop never ran.
                if (_server != null)
                {
                    _server.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "ZusiOSBridge";
        }
    }
}
