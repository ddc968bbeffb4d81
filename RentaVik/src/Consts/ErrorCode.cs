namespace LanteVio.Core.Models
{
    /// <summary>
    /// The result of CommonHelper.RefreshTokenAsync when the token can be used (its 2).
    /// </summary>
    public static class ErrorCode
    {
        public const int Success = 2;
    }
}
