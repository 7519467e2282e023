/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace SQBTools
{
    internal class EmptyMarker
    {
    }
}
