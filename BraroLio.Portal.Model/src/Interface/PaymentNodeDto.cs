namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// A tree containing payments.
    /// </summary>
    public class PaymentNodeDto
    {
    }
}
