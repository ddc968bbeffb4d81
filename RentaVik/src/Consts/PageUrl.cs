namespace RentaVik.Consts
{
    /// <summary>
    /// Page names as registered for navigation.
    /// </summary>
    public static class PageUrl
    {
        public const string DevicesPage = "DevicesPage";
        public const string ExParameterPage = "ExParameterPage";
        public const string ExercisePage = "ExercisePage";
    }
}
