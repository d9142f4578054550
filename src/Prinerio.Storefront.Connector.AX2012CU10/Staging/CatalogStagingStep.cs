/*
 * Import step that stages one store's catalog. It parses the context's StoreId as a numeric
 * channel id, builds the SDK Publisher for that channel, and runs PublishCatalog with a
 * CatalogStagingPublisher. That publisher receives the changed-product and deletion callbacks and
 * writes the staging documents under the context's group and current set.
 */
using System;
using System.Configuration;
using System.IO;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Diagnostics;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;

namespace Prinerio.Storefront.Connector.AX2012CU10.Staging
{
    public class CatalogStagingStep : IImportStep
    {
        private readonly Configuration _configuration;
        private readonly PublishingConfiguration _publishingConfiguration;
        private readonly IStagingRepository _stagingRepository;
        private readonly ISerializer _serializer;

        public CatalogStagingStep(Configuration configuration, PublishingConfiguration publishingConfiguration, IStagingRepository stagingRepository, ISerializer serializer)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _publishingConfiguration = publishingConfiguration ?? throw new ArgumentNullException(nameof(publishingConfiguration));
            _stagingRepository = stagingRepository ?? throw new ArgumentNullException(nameof(stagingRepository));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        public string StepName { get; set; }

        public void Execute(ImportContext context, IRuntimeProfilingItem profilingItem)
        {
            // A non-numeric store id stops the step here, before any publisher is created or
            // anything is staged.
            if (!long.TryParse(context.StoreId, out var storeId))
            {
                throw new InvalidDataException("StoreId has to be a long. For AX2012 R3 CU10 it should be the online channel record id");
            }

            var ecommercePublisher = new Publisher(_configuration, _publishingConfiguration, storeId);
            var publisher = new CatalogStagingPublisher(_stagingRepository, _serializer, storeId, context.Group, context.CurrentSet, context);
            // The staging publisher is created per run, so its ItemsPublished count covers only
            // this execution.
            ecommercePublisher.PublishCatalog(publisher);
        }
    }
}
