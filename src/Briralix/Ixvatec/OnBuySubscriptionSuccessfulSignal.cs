/*
 * An empty signal that makes UISubscriptionResultBanner show its success panel.
 */
namespace Briralix.Ixvatec
{
	public class OnBuySubscriptionSuccessfulSignal
	{
	}
}
