/*
 * An empty class; the type alone identifies the event.
 */
namespace Briralix.Ixvatec
{
	public class CheckUnlockedImageSignal
	{
	}
}
