using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common
{
    public interface ILanguageInformation
    {
        /// <summary>The store's languages, the default language first.</summary>
        IReadOnlyCollection<string> Languages { get; }
    }
}
