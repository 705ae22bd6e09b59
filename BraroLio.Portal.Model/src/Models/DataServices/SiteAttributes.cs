namespace BraroLio.Portal.Model.Models.DataServices;

/// <summary>
/// A row of the "SiteAttributes" data provider: the data views name the provider and its invoice
/// month column by this type.
/// </summary>
public class SiteAttributes
{
    public DateTime InvoiceMonth { get; set; }
}
