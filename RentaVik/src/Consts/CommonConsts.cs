namespace RentaVik.Consts
{
    public static class CommonConsts
    {
        /// <summary>
        /// Results of CommonHelper.RefreshTokenAsync; NONE (no error) is its 2, the token can be used.
        /// </summary>
        public static class ERROR_TPYE
        {
            public const int NONE = 2;
        }
    }
}
