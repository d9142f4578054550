// Stand-in for Microsoft Dynamics AX 2012 R3 CU10's Commerce Runtime: it carries the channel database's connection string; the principal is taken and not checked.
using Microsoft.Dynamics.Commerce.Runtime.Data;

namespace Microsoft.Dynamics.Commerce.Runtime
{
    public class CommerceRuntime
    {
        private CommerceRuntime(CommerceRuntimeConfiguration configuration, CommercePrincipal principal)
        {
            Configuration = configuration;
        }

        internal CommerceRuntimeConfiguration Configuration { get; }

        public static CommerceRuntime Create(CommerceRuntimeConfiguration configuration, CommercePrincipal principal)
        {
            return new CommerceRuntime(configuration, principal);
        }
    }

    public class CommercePrincipal
    {
        public CommercePrincipal(CommerceIdentity identity)
        {
        }
    }

    public class CommerceIdentity
    {
        public CommerceIdentity(long channelId, string[] roles)
        {
        }
    }
}
