/*
 * Takes each staged document; Program's console version prints the document and keeps it.
 */
namespace Prinerio.Storefront.Connector.Common.Staging
{
    public interface IStagingRepository
    {
        void Save(StagingDocument document);
    }
}
