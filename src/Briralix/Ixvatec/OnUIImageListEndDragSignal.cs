/*
 * A signal carrying the list type string, read-only after construction.
 */
namespace Briralix.Ixvatec
{
    public class OnUIImageListEndDragSignal
    {
        public readonly string ListType;

        public OnUIImageListEndDragSignal(string listType)
        {
            ListType = listType;
        }
    }
}
