namespace RentaVik.Helpers
{
    /// <summary>
    /// The results of CommonHelper.RefreshTokenAsync and RefreshTokenAsync_Strava: 0 = sign in again (for the
    /// activity service: never linked), 1 = failed, 2 = usable. CanUse is no result of either helper.
    /// </summary>
    public static class LoginStatus
    {
        public const int NeedToRefresh = 0;
        public const int Fail = 1;
        public const int Refreshed = 2;
        public const int CanUse = 3;
    }
}
