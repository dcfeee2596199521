// Stand-in for the security platform's licence, which can't be had here. It is compiled into
// Common. With no licence there is no licensed feature: it refuses every feature, whatever the
// key, setting or date.
namespace Intellect.Licensing
{
    public static class PlatformLicense
    {
        public static bool IsFeatureAllowed(string feature)
        {
            return false;
        }
    }
}
