// Stand-in for Microsoft Dynamics AX 2012 R3 CU10's Commerce Runtime: it carries the channel database's connection string and the channel id.
using Microsoft.Dynamics.Commerce.Runtime.Data;

namespace Microsoft.Dynamics.Commerce.Runtime
{
    public class CommerceRuntime
    {
        private CommerceRuntime(CommerceRuntimeConfiguration configuration, CommercePrincipal principal)
        {
            Configuration = configuration;
            Principal = principal;
        }

        internal CommerceRuntimeConfiguration Configuration { get; }

        internal CommercePrincipal Principal { get; }

        public static CommerceRuntime Create(CommerceRuntimeConfiguration configuration, CommercePrincipal principal)
        {
            return new CommerceRuntime(configuration, principal);
        }
    }

    public class CommercePrincipal
    {
        public CommercePrincipal(CommerceIdentity identity)
        {
            Identity = identity;
        }

        internal CommerceIdentity Identity { get; }
    }

    public class CommerceIdentity
    {
        public CommerceIdentity(long channelId, string[] roles)
        {
            ChannelId = channelId;
        }

        internal long ChannelId { get; }
    }
}
