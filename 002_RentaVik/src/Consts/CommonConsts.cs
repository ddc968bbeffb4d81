namespace RentaVik.Consts
{
    /// <summary>
    /// Result codes shared by the helpers. ERROR_TPYE holds the results of
    /// CommonHelper.RefreshTokenAsync: NONE (2) means the token can be used.
    /// </summary>
    public static class CommonConsts
    {
        public static class ERROR_TPYE
        {
            public const int NONE = 2;
        }
    }
}
