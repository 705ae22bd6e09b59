/*
 * Builds the error payload an API returns: message, title, HTTP status code, an identifier and
 * error messages grouped by property. The exception constructor maps exception types to a status
 * and title through a switch where the first matching case wins, so a type that also fits a later
 * case gets the earlier mapping. Only the status/message/title constructor assigns Id; the others
 * leave it as Guid.Empty.
 */
using Common.Exceptions;
using Common.Interfaces;
using FluentValidation;
using BraroLio.Common.Exceptions;
using System.Linq;
using System.Net;
using System.Text.Json.Serialization;

namespace Common.Models
{
    public class ErrorModel : IErrorModel
    {
        public string Message { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Maps each property name to its error messages; it stays empty unless the model is built
        /// from a ValidationException.
        /// </summary>
        public Dictionary<string, IEnumerable<string>> Errors { get; set; } = [];
        public ErrorModel(HttpStatusCode status, string msg, string title)
        {
            StatusCode = status;
            Id = Guid.NewGuid();
            // Null message or title becomes an empty string, so neither property is null after
            // construction.
            Message = msg ?? string.Empty;
            Title = title ?? string.Empty;
        }
        /// <summary>
        /// Parameterless constructor used by System.Text.Json when deserializing; every property
        /// keeps its default.
        /// </summary>
        [JsonConstructor]
        public ErrorModel() { }
        public ErrorModel(string message)
        {
            Message = message ?? string.Empty;
        }
        public ErrorModel(Exception ex)
        {
            switch (ex)
            {
                case AlsalioAccessDeniedException:
                    Message = ex.Message;
                    StatusCode = HttpStatusCode.Forbidden; ;
                    Title = "Access Denied";
                    break;
                case AlsalioInvalidReferenceException:
                    Message = ex.Message;
                    StatusCode = HttpStatusCode.BadRequest;
                    Title = "Invalid Reference";
                    break;
                case AlsalioNotFoundException:
                    Message = ex.Message;
                    StatusCode = HttpStatusCode.NotFound;
                    Title = "Not Found";
                    break;
                case AlsalioArgumentException iae:
                    Message = $"Invalid arguments: {iae.Message}";
                    StatusCode = HttpStatusCode.BadRequest;
                    Title = "Invalid Arguments";
                    break;
                case AlsalioForbiddenException f:
                    Message = f.Message;
                    StatusCode = HttpStatusCode.Forbidden;
                    Title = "Forbidden";
                    break;
                // Catches any ArgumentException the earlier cases did not match, including derived
                // types such as ArgumentNullException.
                case ArgumentException primitiveArgumentException:
                    Message = "Invalid arguments: " + primitiveArgumentException.Message;
                    StatusCode = HttpStatusCode.BadRequest;
                    Title = "Invalid Arguments";
                    break;
                case ValidationException validationException:
                    Message = $"Validation failed: {validationException.Message}";
                    StatusCode = HttpStatusCode.BadRequest;
                    Title = "Validation Failed";
                    // For example, two failures on "Name" and one on "Age" give {"Name": [m1, m2],
                    // "Age": [m3]}; each value is a deferred LINQ sequence, evaluated when read or
                    // serialized.
                    Errors = validationException.Errors
              .GroupBy(x => x.PropertyName)
              .ToDictionary(
                  x => x.Key,
                  x => x.Where(z => z.PropertyName == x.Key).Select(y => y.ErrorMessage)
              );
                    break;
                // Any other exception gets a fixed generic message, so its own message is not
                // passed on, and status 500.
                default:
                    Message = "Unexpected Error occurred";
                    StatusCode = HttpStatusCode.InternalServerError;
                    Title = "Unexpected Error";
                    break;
            }
        }

        /// <summary>
        /// The status code of the API response.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }
        /// <summary>
        /// The unique identifier of the error.
        /// </summary>
        public Guid Id { get; set; }
    }
}
