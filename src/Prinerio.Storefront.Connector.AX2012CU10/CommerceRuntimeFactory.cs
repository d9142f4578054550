/*
 * Builds Commerce Runtime instances for a channel from the application's configuration. The
 * constructor checks its arguments, reads the "commerceRuntime" section and the named connection
 * string once, and caches one runtime configuration. Each later GetRuntime call creates a new
 * runtime bound to a principal for the channel id it is given, all sharing that cached
 * configuration.
 */
using System;
using System.Configuration;
using Prinerio.Storefront.Connector.Settings;
using Microsoft.Dynamics.Commerce.Runtime;
using Microsoft.Dynamics.Commerce.Runtime.Configuration;
using Microsoft.Dynamics.Commerce.Runtime.Data;

namespace Prinerio.Storefront.Connector.AX2012CU10
{
    /// <summary>The commerce runtime factory.</summary>
    public class CommerceRuntimeFactory : ICommerceRuntimeFactory
    {
        private const string CommerceRuntimeSectionName = "commerceRuntime";
        private const string CommerceRuntimeConnectionStringName = "CommerceRuntimeConnectionString";
        private readonly CommerceRuntimeConfiguration _commerceRuntimeConfiguration;

        public CommerceRuntimeFactory(System.Configuration.Configuration configuration, IChannelConfiguration channelConfiguration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (channelConfiguration == null)
            {
                throw new ArgumentNullException("channelConfiguration");
            }

            // The `as` cast yields null both when the section is absent and when it has another
            // type, so either case ends in the ArgumentException below.
            var section = configuration.GetSection(CommerceRuntimeSectionName) as CommerceRuntimeSection;

            if (section == null)
            {
                throw new ArgumentException("Missing commerce runtime configuration section", "configuration");
            }

            var connectionString = configuration.ConnectionStrings.ConnectionStrings[CommerceRuntimeConnectionStringName];

            if (connectionString == null)
            {
                throw new ArgumentException("Missing connection string named CommerceRuntimeConnectionString", "configuration");
            }

            // Built once per factory and reused by every runtime that GetRuntime creates, so
            // configuration changes after construction are not seen.
            _commerceRuntimeConfiguration = new CommerceRuntimeConfiguration(section, connectionString.ConnectionString);
        }

        /// <summary>The get runtime.</summary>
        /// <param name="channelId">The channel id.</param>
        /// <returns>The <see cref="CommerceRuntime"/>.</returns>
        public CommerceRuntime GetRuntime(long channelId)
        {
            // The identity carries only the channel id and an empty role array. Each call builds a
            // fresh principal and a fresh runtime rather than caching one.
            var commercePrincipal = new CommercePrincipal(new CommerceIdentity(channelId, new string[0]));

            return CommerceRuntime.Create(_commerceRuntimeConfiguration, commercePrincipal);
        }
    }
}
