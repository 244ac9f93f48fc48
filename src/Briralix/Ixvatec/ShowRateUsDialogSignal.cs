/*
 * Carries two read-only flags, native rate-us use and forcing, both set once by the constructor.
 */
namespace Briralix.Ixvatec
{
    public class ShowRateUsDialogSignal
    {
        public readonly bool UseNativeRateUs;
        public readonly bool Force;

        public ShowRateUsDialogSignal(bool useNativeRateUs, bool force)
        {
            UseNativeRateUs = useNativeRateUs;
            Force = force;
        }
    }
}
