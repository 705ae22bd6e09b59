/*
 * Common shape for external customer data: an integer id, a number string and a name.
 */
namespace BraroLio.Portal.Model.Interface;
public interface IExternalCustomerDataDto
{
    int CustomerId { get; set; }
    string CustomerNumber { get; set; }
    string CustomerName { get; set; }
}
