/*
 * Stands in for the staging store: each saved document is printed to the console and kept in a
 * list.
 */
using System;
using System.Collections.Generic;
using Prinerio.Storefront.Connector.Common.Staging;

namespace Prinerio.Storefront.Connector.Example
{
    /// <summary>Prints each staged document and keeps it, as the connector's staging store would.</summary>
    public class ConsoleStagingRepository : IStagingRepository
    {
        /// <summary>
        /// Holds the documents in save order, so Program can read the staged products back after
        /// the steps run.
        /// </summary>
        public List<StagingDocument> Documents { get; } = new List<StagingDocument>();

        public void Save(StagingDocument document)
        {
            Documents.Add(document);
            Console.WriteLine($"{document.Type} {document.Name} (store {document.StoreId}, group {document.Group}, set {document.CurrentSet}):");
            Console.WriteLine(document.Content);
        }
    }
}
