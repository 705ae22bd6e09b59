/*
 * One member of a Label, identified by a free-form MemberKey string.
 */
namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class LabelMember
{
    public int LabelMemberId { get; set; }

    public int LabelId { get; set; }

    public string MemberKey { get; set; }

    public Label Label { get; set; } = null!;
}
