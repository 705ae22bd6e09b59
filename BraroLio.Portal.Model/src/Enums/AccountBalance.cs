/*
 * Sign of an account balance; Zero is 0, Negative 1 and Positive 2.
 */
namespace BraroLio.Portal.Model.Enums;

public enum AccountBalance : int
{
    Zero = 0,
    Negative,
    Positive,
}
