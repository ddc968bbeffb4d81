/*
 * Contract to check whether GPS is enabled and open settings.
 */
namespace RentaVik.Services
{
    public interface IGpsDependencyService
    {
        void OpenSettings();
        bool IsGpsEnable();
    }
}
