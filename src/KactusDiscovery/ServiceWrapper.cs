using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // server: the application server's host:port; service: the service's name.
        public ServiceWrapper(string server, string service)
        {
            // There is no transport security, so the server's binding must also use
            // SecurityMode.None to accept the channel.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + "/" + service));
            this.Channel = factory.CreateChannel();
        }
    }
}
