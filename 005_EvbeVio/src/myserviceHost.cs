/*
 * Hosts Service1 (contract IService) for the shop's cashier program on a named pipe. The pipe name
 * is the one the activation issues for this purpose (licence NamedPipeID; the same value is
 * written to InterfaceINI.dat as OrderNamePipe for the cashier program):
 * net.pipe://localhost/<namedpipeid>. The binding is set up like WaitResultClient's.
 * Open() is called on the UI thread, so the operations run on it too.
 */
using System;
using System.ServiceModel;
using SuperClass;

namespace EvbeVio
{
    public class myserviceHost : IDisposable
    {
        private ServiceHost host;

        public myserviceHost()
        {
            NetNamedPipeBinding binding = new NetNamedPipeBinding();
            binding.OpenTimeout = TimeSpan.FromMilliseconds(9000);
            binding.ReceiveTimeout = TimeSpan.FromMilliseconds(9000);
            binding.SendTimeout = TimeSpan.FromMilliseconds(9000);
            binding.CloseTimeout = TimeSpan.FromMilliseconds(9000);
            binding.Security.Mode = NetNamedPipeSecurityMode.None;

            host = new ServiceHost(typeof(Service1));
            host.AddServiceEndpoint(typeof(IService), binding, new Uri("net.pipe://localhost/" + GlovalVariable.superclass.AESDecrypt(staticVariable.license.NamedPipeID)));
        }

        public void Open()
        {
            host.Open();
        }

        public void Dispose()
        {
            if (host != null)
            {
                if (host.State == CommunicationState.Opened)
                    host.Close();
                else
                    host.Abort();
                host = null;
            }
        }
    }
}
