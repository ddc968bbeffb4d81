/*
 * Contract exposing a single heart rate reading as an integer.
 */
namespace RentaVik.Services
{
    public interface IUserDefaultService
    {
        int GetHeartRate();
    }
}
