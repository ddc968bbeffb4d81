/*
 * Selects short or long UUID form; Short is zero and so the default.
 */
namespace RentaVik.Consts
{
    public enum UUIDType
    {
        Short,
        Long
    }
}
