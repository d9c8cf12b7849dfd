using System;
using System.IO;
using System.Reflection;
using log4net;
using Microsoft.VisualBasic;
using NetFwTypeLib;

namespace ZusiOSBridge
{
    /// <summary>
    /// The service's TCP server. The announcement data is read when it is made, before the port
    /// opens.
    /// </summary>
    public class BridgeServer : TcpServer
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static BridgeServer __instance = null;

        public static BridgeServer GetInstance()
        {
            return __instance;
        }

        public BridgeServer()
            : base(new BridgeServiceProvider(), Properties.Settings.Default.TcpPort)
        {
            BridgeServiceProvider.LoadAnnouncements();
            if (Properties.Settings.Default.AutoFirewallRule)
            {
                EnsureFirewallRule(Properties.Settings.Default.TcpPort);
            }
            __instance = this;
        }

        /// <summary>
        /// Adds an inbound rule for the port unless the firewall has one of that name. A failure is
        /// only logged, so the server still starts.
        /// </summary>
        private static void EnsureFirewallRule(int port)
        {
            string name = String.Format("ZusiOSBridge TCP {0}", port);
            try
            {
                INetFwPolicy2 policy = (INetFwPolicy2)Interaction.CreateObject("HNetCfg.FwPolicy2");
                try
                {
                    policy.Rules.Item(name);
                    return;
                }
                catch (FileNotFoundException)
                {
                }
                INetFwRule rule = (INetFwRule)Interaction.CreateObject("HNetCfg.FWRule");
                rule.Name = name;
                rule.Protocol = 6;
                rule.LocalPorts = port.ToString();
                rule.Direction = 1;
                rule.Action = 1;
                rule.Profiles = policy.CurrentProfileTypes;
                rule.Enabled = true;
                policy.Rules.Add(rule);
                Log.InfoFormat("firewall rule '{0}' added", name);
            }
            catch (Exception e)
            {
                Log.ErrorFormat("firewall rule '{0}' not added: {1}", name, e.Message);
            }
        }
    }
}
