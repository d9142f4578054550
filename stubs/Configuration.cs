// Stand-in for Microsoft Dynamics AX 2012 R3 CU10's Commerce Runtime configuration section.
using System.Configuration;

namespace Microsoft.Dynamics.Commerce.Runtime.Configuration
{
    /// <summary>The "commerceRuntime" configuration section. The stand-in reads no setting from it.</summary>
    public class CommerceRuntimeSection : ConfigurationSection
    {
    }
}
