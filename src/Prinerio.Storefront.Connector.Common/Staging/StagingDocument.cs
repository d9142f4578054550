/*
 * An immutable staged document: a name and serialized content, tagged with its kind and with the
 * store, group and set it belongs to. Program selects Product documents by Type and parses their
 * Content as JSON.
 */
namespace Prinerio.Storefront.Connector.Common.Staging
{
    public class StagingDocument
    {
        public StagingDocument(string name, string content, StagingType type, string storeId, string group, int currentSet)
        {
            Name = name;
            Content = content;
            Type = type;
            StoreId = storeId;
            Group = group;
            CurrentSet = currentSet;
        }

        public string Name { get; }

        public string Content { get; }

        public StagingType Type { get; }

        public string StoreId { get; }

        public string Group { get; }

        public int CurrentSet { get; }
    }
}
