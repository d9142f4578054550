/*
 * An empty marker interface for the profiling item handed to each import step.
 */
namespace Prinerio.Storefront.Connector.Diagnostics
{
    public interface IRuntimeProfilingItem
    {
    }
}
