/*
 * Windows service entry point that hands one ZusiOSBridge service to the service control manager;
 * log4net reads its setup from the application configuration.
 */
using System.ServiceProcess;
using System.IO.Compression;

[assembly: log4net.Config.XmlConfigurator]


namespace ZusiOSBridge
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new ZusiOSBridge()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
