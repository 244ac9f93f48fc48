/*
 * A signal carrying the list type string, fixed when it is created.
 */
namespace Briralix.Ixvatec
{
    public class OnUIImageListStartDragSignal
    {
        public readonly string ListType;

        public OnUIImageListStartDragSignal(string listType)
        {
            ListType = listType;
        }
    }
}
