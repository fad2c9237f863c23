namespace Bmb05106DAL
{
    /// <summary>
    /// The body-composition web API's base address. The Web* classes append their own path, so
    /// pointing this at another server moves all five calls.
    /// </summary>
    public static class WebApiConfig
    {
        public static string baseAddress = "https://www.openapi.e-besthealth.com/bia/";
    }
}
