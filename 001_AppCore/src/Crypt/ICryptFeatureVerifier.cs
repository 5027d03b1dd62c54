/*
 * Tells whether the crypt feature can be used right now.
 */
namespace App.Core.Crypt
{
    public interface ICryptFeatureVerifier
    {
        bool CanUseCryptFeature();
    }
}
