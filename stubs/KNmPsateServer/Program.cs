// Stand-in for the application server, which can't be had here. It hosts the service contract
// that KNmPsate calls and computes every reply from the call's arguments and its own memory.
using System;
using System.ServiceModel;

namespace KNmPsateServer
{
    public static class Program
    {
        /// <summary>
        /// mono KNmPsateServer.exe HOST:PORT NAME, the two values a client gives Set_Appserver.
        /// Runs until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            ServiceHost host = Open(args[0], args[1]);
            Console.WriteLine("Listening at " + host.Description.Endpoints[0].Address.Uri);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Opens the service at net.tcp://address/serviceName, with ServiceWrapper's binding.
        /// </summary>
        public static ServiceHost Open(string address, string serviceName)
        {
            ServiceHost host = new ServiceHost(typeof(KNmPsateService));
            host.AddServiceEndpoint(typeof(KNmPsateBD.ServiceReference.IKNmPsateWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/" + serviceName);
            host.Open();
            return host;
        }
    }
}
