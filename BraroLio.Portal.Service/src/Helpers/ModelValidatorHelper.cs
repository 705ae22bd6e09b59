using System.ComponentModel.DataAnnotations;

namespace BraroLio.Portal.Service.Helpers
{
    public static class ModelValidatorHelper
    {
        /// <summary>
        /// Runs validation against a model using the DataAnnotations attributes on the model's properties.
        /// </summary>
        /// <typeparam name="T">The type of the model being validated.</typeparam>
        /// <param name="model">The model instance to validate.</param>
        /// <param name="validationResults">The list of validation results.</param>
        /// <returns>True if the model is valid; otherwise, false.</returns>
        public static bool Validate<T>(T model, out List<ValidationResult> validationResults)
        {
            // Throws for a null model rather than reporting it as a validation result.
            ArgumentNullException.ThrowIfNull(model, nameof(model));

            validationResults = [];
            ValidationContext context = new(instance: model, null, null);
            // validateAllProperties true checks every attribute, not only Required; nested objects
            // are not walked.
            return Validator.TryValidateObject(model, context, validationResults, validateAllProperties: true);
        }
    }
}
