/*
 * Sends a payment result string to a local process hosting IWaitResult over a named pipe, opening
 * a fresh channel from the client's factory on each call.
 */
using System;

namespace EvbeVio
{
    using System.Windows;
    using System.ServiceModel;
    public class WaitResultClient : ClientBase<IWaitResult>, IWaitResult
    {
        public static readonly NetNamedPipeBinding binding = new NetNamedPipeBinding();
        public static readonly EndpointAddress address = new EndpointAddress(new Uri("net.pipe://localhost/payresult/waitresult"));


        public WaitResultClient()
            : base(binding, address)
        {
            // These assignments change the shared static binding, so every instance uses
            // nine-second timeouts and no pipe security.
            binding.OpenTimeout = TimeSpan.FromMilliseconds(9000);
            binding.ReceiveTimeout = TimeSpan.FromMilliseconds(9000);
            binding.SendTimeout = TimeSpan.FromMilliseconds(9000);
            binding.CloseTimeout = TimeSpan.FromMilliseconds(9000);
            binding.Security.Mode = NetNamedPipeSecurityMode.None;
        }

        public void SetPayResult(String result)
        {
           
            // Each call gets its own channel, closed right after the send, so nothing stays open
            // between results.
            IWaitResult channel = ChannelFactory.CreateChannel();
            try
            {
                channel.SetPayResult(result);
                ((ICommunicationObject)channel).Close();
            }
            catch
            {
                ((ICommunicationObject)channel).Abort();
                throw;
            }
        }


    }
}
