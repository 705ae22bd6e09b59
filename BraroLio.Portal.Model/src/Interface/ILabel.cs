/*
 * Label contracts: a label instance adds the label to entities or removes it, given their keys,
 * and a selector picks a label entity by name. The DTO shapes carry labels, and entities whose
 * data DTOs carry labels can add or delete a single label.
 */
namespace BraroLio.Portal.Model.Interface;

public interface ILabelInstance : IEntityInstance<LabelDataDto, LabelUpdateDto>
{
    public Task AddLabelToEntities(string[] Keys);
    public Task RemoveLabelFromEntities(string[] Keys);
}

public interface ILabelEntitySelector
{
    public ILabel this[string name] { get; }
}

public interface ILabelDataDto
{
    public List<LabelItemDto> Labels { get; }
}

public interface ILabelQueryDto
{
    public string[] Label { get; }
}
public interface ILabelItemDto
{
    public string Labels { get; }
}

public interface ILabelSupportedEntityInstance<in T> where T : ILabelDataDto
{
    Task AddLabel(LabelItemDto label);

    Task DeleteLabel(string label);
}

/// <summary>
/// The labels of one entity type; a label is picked by id or name.
/// </summary>
public interface ILabel : IEntity<ILabelInstance, LabelDataDto, LabelCreateDto, LabelQueryDto, LabelItemDto>
{
}
