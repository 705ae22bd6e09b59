/*
 * Turns a purchase group DTO into a read-only display item, copying its id, name and icon URL once
 * at construction.
 */
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.PurchaseGroups;

public class PurchaseGroupModel
{
    public readonly string SubText;

    public PurchaseGroupModel(PurchaseGroupItemDto source)
    {
        SubText = string.Empty;

        Id = source.PurchaseGroupId;
        Text = source.PurchaseGroupName;
        // Text and Title both take the group name, and SubText is always empty.
        Title = source.PurchaseGroupName;
        PictureUrl = source.IconUrl; 
    }

    public int Id { get; }
    public string Text { get; }
    public string Title { get; }
    public string PictureUrl { get; }
}
