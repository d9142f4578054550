/*
 * An import step that stages one online channel's data. It parses the context's store id as the
 * channel record id and builds a publisher for that channel from the two configurations. It then
 * passes that publisher a ChannelStagingPublisher, which writes the store, category tree and
 * category media documents to the staging repository. The dependencies are injected once, and a
 * fresh publisher pair is built on each Execute call.
 */
using System;
using System.Configuration;
using System.IO;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Diagnostics;
using JetBrains.Annotations;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;

namespace Prinerio.Storefront.Connector.AX2012CU10.Staging
{
    public class ChannelStagingStep : IImportStep
    {
        private readonly Configuration _configuration;
        private readonly PublishingConfiguration _publishingConfiguration;
        private readonly IStagingRepository _stagingRepository;
        private readonly ISerializer _serializer;
        private readonly ILanguageInformation _languageInformation;
        private readonly ICommerceRuntimeFactory _factory;

        public ChannelStagingStep(
            [NotNull] Configuration configuration,
            [NotNull] PublishingConfiguration publishingConfiguration,
            [NotNull] IStagingRepository stagingRepository,
            [NotNull] ISerializer serializer,
            [NotNull] ILanguageInformation languageInformation,
            [NotNull] ICommerceRuntimeFactory factory)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _publishingConfiguration = publishingConfiguration ?? throw new ArgumentNullException(nameof(publishingConfiguration));
            _stagingRepository = stagingRepository ?? throw new ArgumentNullException(nameof(stagingRepository));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            _languageInformation = languageInformation ?? throw new ArgumentNullException(nameof(languageInformation));
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        /// <summary>
        /// Settable name for the step; nothing in this class reads or assigns it.
        /// </summary>
        public string StepName { get; set; }

        /// <summary>
        /// A store id that is not a long, such as "web01", throws InvalidDataException before any
        /// publisher or runtime is created. The context's group and current set are passed through
        /// to every staged document.
        /// </summary>
        public void Execute(ImportContext context, IRuntimeProfilingItem profilingItem)
        {
            long storeId; 
            if (!long.TryParse(context.StoreId, out storeId))
            {
                throw new InvalidDataException("StoreId has to be a long. For AX2012 R3 CU10 it should be the online channel record id");
            }

            var publisher = new Publisher(_configuration, _publishingConfiguration, storeId);
            var channelPublisher = new ChannelStagingPublisher(_stagingRepository, _serializer, _languageInformation.Languages, _factory, storeId, context.Group, context.CurrentSet);
            // Staging happens inside PublishChannel, through the callbacks on channelPublisher, so
            // any errors from saving surface from this call.
            publisher.PublishChannel(channelPublisher);
        }
    }
}
