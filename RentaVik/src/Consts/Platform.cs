namespace RentaVik.Consts
{
    /// <summary>
    /// Values of Device.RuntimePlatform.
    /// </summary>
    public static class Platform
    {
        public const string iOS = "iOS";
    }
}
