/*
 * Declares one operation: launching another app identified by a package name string.
 */
namespace RentaVik.Services
{
    public interface IAppLauncher
    {
        void LaunchApp(string packageName);
    }
}
