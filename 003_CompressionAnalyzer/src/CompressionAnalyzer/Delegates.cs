/*
 * Declares two delegate types for UI updates; the second one carries a completion flag.
 */
namespace CompressionAnalyzer
{
    delegate void UpdateStartMessageDelegate();
    delegate void UpdateUIDelegate(bool completed);
}
