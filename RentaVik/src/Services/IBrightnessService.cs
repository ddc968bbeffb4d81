/*
 * Contract to read and set a brightness value as a float.
 */
namespace RentaVik.Services
{
	public interface IBrightnessService
	{
		float GetBrightness();
		void SetBrightness(float brightness);
	}
}
