using DataAnnotationsExtensions.ClientValidation;

[assembly: WebActivator.PreApplicationStartMethod(typeof(Helpdesk.Domain.App_Start.RegisterClientValidationExtensions), "Start")]

namespace Helpdesk.Domain.App_Start
{
  public static class RegisterClientValidationExtensions
  {
    public static void Start()
    {
      // Support DataAnnotations validation attributes as ModelValidators
      DataAnnotationsModelValidatorProviderExtensions.RegisterValidationExtensions();
    }
  }
}
