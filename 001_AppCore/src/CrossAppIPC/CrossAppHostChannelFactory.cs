/*
 * Creates a proxy for the cross-app host over BasicHttpBinding at the given URI, with no address
 * headers. A new ChannelFactory is built for each call and not kept.
 */
using System;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace App.Core.CrossAppIPC
{
    public class CrossAppHostChannelFactory : ICrossAppHostChannelFactory
    {
        public ICrossAppHost CreateChannel(Uri uri)
        {
            var endpoint = new EndpointAddress(uri, Array.Empty<AddressHeader>());
            var factory = new ChannelFactory<ICrossAppHost>(new BasicHttpBinding(), endpoint);
            return factory.CreateChannel();
        }
    }
}
