// The company's utility namespace, which AnalyticSystem imports; nothing from it is used.
namespace Cybevel3.Utility
{
}
