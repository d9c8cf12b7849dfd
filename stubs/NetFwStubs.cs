// Stand-in for the Windows firewall (HNetCfg.FwPolicy2 and HNetCfg.FWRule), which only Windows
// has: Interaction.CreateObject finds these classes by their ProgId. The rules are kept in memory
// for the process.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [ProgId("HNetCfg.FwPolicy2")]
    public class FwPolicy2 : INetFwPolicy2
    {
        /// <summary>
        /// The private profile (2).
        /// </summary>
        public int CurrentProfileTypes
        {
            get { return 2; }
        }

        public INetFwRules Rules
        {
            get { return FwRules.Instance; }
        }
    }

    public class FwRules : INetFwRules
    {
        public static readonly FwRules Instance = new FwRules();
        public readonly List<FwRule> All = new List<FwRule>();

        public void Add(INetFwRule rule)
        {
            lock (All)
            {
                All.Add((FwRule)rule);
            }
        }

        public INetFwRule Item(string name)
        {
            lock (All)
            {
                FwRule rule = All.Find(r => r.Name == name);
                if (rule == null)
                    throw new FileNotFoundException("no firewall rule " + name);
                return rule;
            }
        }
    }

    [ProgId("HNetCfg.FWRule")]
    public class FwRule : INetFwRule
    {
        public string Name { get; set; }
        public int Protocol { get; set; }
        public string LocalPorts { get; set; }
        public int Direction { get; set; }
        public bool Enabled { get; set; }
        public int Profiles { get; set; }
        public int Action { get; set; }
    }
}
