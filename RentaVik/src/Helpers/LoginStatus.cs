namespace RentaVik.Helpers
{
    /// <summary>
    /// Results of CommonHelper.RefreshTokenAsync and RefreshTokenAsync_Strava: 0 = sign in again
    /// (Strava: never linked), 1 = failed, 2 = the token can be used. CanUse is no result of them.
    /// </summary>
    public static class LoginStatus
    {
        public const int NeedToRefresh = 0;
        public const int Fail = 1;
        public const int Refreshed = 2;
        public const int CanUse = 3;
    }
}
