/*
 * Carries label data between the entity layer and callers. Select turns Label entities into
 * LabelItemDto rows. LabelEntityItemDto holds a label that is tied to a member key through
 * LabelId.
 */
using System.Linq;
using System.Collections.Generic;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class LabelItemDto
{
    public string LabelEntityTypeName { get; set; } = string.Empty;

    public string LabelName { get; set; } = string.Empty;

    public string LabelDescription { get; set; } = string.Empty;

    public string LabelColor { get; set; } = string.Empty;

    public bool IsNewLabel { get; set; } = false;

   
    public string OwnerUserName { get; set; } = string.Empty;

    public bool ReadOnly { get; set; } = false;

    /// <summary>
    /// Builds a projection that stays an IQueryable, so a query provider can translate it.
    /// IsNewLabel is never set here and stays false.
    /// </summary>
    public static IQueryable<LabelItemDto> Select(IQueryable<Label> source)
    {
        return source.Select(
            v => new LabelItemDto
            {
                LabelName = v.LabelName,
                LabelColor = v.Colour,
                LabelDescription = v.LabelDescription,
                ReadOnly = v.ReadOnlyLabel,
                LabelEntityTypeName = v.LabelEntityTypeName,
                OwnerUserName = v.OwnerUserId == null ? string.Empty : v.OwnerUser.Login.UserName,
            });
    }
    public static IEnumerable<LabelItemDto> Select(IEnumerable<Label> source)
    {
        // Reuses the queryable projection over in-memory labels and materialises it with ToList,
        // so the result is evaluated once.
        return Select(source.AsQueryable()).ToList();
    }
}


public class LabelEntityItemDto
{
    public int LabelId { get; set; }
    public string MemberKey { get; set; } = string.Empty;
    public string LabelName { get; set; } = string.Empty;
    public string LabelDescription { get; set; } = string.Empty;
    public string LabelColour { get; set; } = string.Empty;
}
