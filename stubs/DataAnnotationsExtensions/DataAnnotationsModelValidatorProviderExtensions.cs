// Replacement for the DataAnnotationsExtensions.MVC3 package (not served here): the one member the
// domain's App_Start calls. The package registers MVC client-validation adapters for its own
// validation attributes; this replacement has none of those attributes, so there is nothing to register.
namespace DataAnnotationsExtensions.ClientValidation
{
    public static class DataAnnotationsModelValidatorProviderExtensions
    {
        public static void RegisterValidationExtensions()
        {
        }
    }
}
