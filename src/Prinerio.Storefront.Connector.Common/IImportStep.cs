/*
 * An import step has a settable name and runs on an import context.
 */
using Prinerio.Storefront.Connector.Diagnostics;

namespace Prinerio.Storefront.Connector.Common
{
    public interface IImportStep
    {
        string StepName { get; set; }

        void Execute(ImportContext context, IRuntimeProfilingItem profilingItem);
    }
}
