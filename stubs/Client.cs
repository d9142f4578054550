// Stand-in for Microsoft Dynamics AX 2012 R3 CU10's Commerce Runtime client: it answers from the channel database file.
using Microsoft.Dynamics.Commerce.Runtime.Data;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;

namespace Microsoft.Dynamics.Commerce.Runtime.Client
{
    public class ChannelManager
    {
        private readonly CommerceRuntime _runtime;

        private ChannelManager(CommerceRuntime runtime)
        {
            _runtime = runtime;
        }

        public static ChannelManager Create(CommerceRuntime runtime)
        {
            return new ChannelManager(runtime);
        }

        public OnlineChannel GetOnlineChannel(long channelId)
        {
            return ChannelDatabase.Open(_runtime.Configuration.ConnectionString).GetOnlineChannel(channelId);
        }
    }
}
