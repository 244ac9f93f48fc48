/*
 * An empty signal that makes UISubscriptionResultBanner show its error panel.
 */
namespace Briralix.Ixvatec
{
	public class OnBuySubscriptionErrorSignal
	{
	}
}
