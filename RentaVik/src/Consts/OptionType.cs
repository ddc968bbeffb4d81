/*
 * Names the two option kinds; MachineEdit is zero and Migrate is one.
 */
namespace RentaVik.Consts
{
    public enum OptionType
    {
        MachineEdit,
        Migrate
    }
}
