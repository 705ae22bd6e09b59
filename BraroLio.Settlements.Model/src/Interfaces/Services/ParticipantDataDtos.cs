/*
 * Maps Participant entities to transfer objects and writes partial updates back to them.
 * ParticipantDataDto converts one loaded entity through an explicit cast, and ParticipantItemDto
 * projects a whole query. ParticipantUpdateDto copies only the supplied values onto an existing
 * entity.
 */
using System.Linq;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class ParticipantDataDto
{
    public int ParticipantId { get; set; }
    public string ParticipantCode { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public bool IsDemo { get; set; }

    public static explicit operator ParticipantDataDto(Participant v) => new ParticipantDataDto
    {
        ParticipantId = v.ParticipantId,
        ParticipantCode = v.ParticipantCode,
        OrgCode = v.OrgCode,
        IsDemo = v.IsDemo
    };
}

public class ParticipantItemDto
{
    public int ParticipantId { get; set; }
    public string ParticipantCode { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public bool IsDemo { get; set; }

    /// <summary>
    /// The result stays an IQueryable, so the projection becomes part of the query and runs with it
    /// instead of being applied to objects already loaded.
    /// </summary>
    public static IQueryable<ParticipantItemDto> Select(IQueryable<Participant> source) =>
        source.Select(v => new ParticipantItemDto
        {
            ParticipantId = v.ParticipantId,
            ParticipantCode = v.ParticipantCode,
            OrgCode = v.OrgCode,
            IsDemo = v.IsDemo
        });
}

public class ParticipantUpdateDto
{
    public string? ParticipantCode { get; set; }
    public string? OrgCode { get; set; }
    public bool? IsDemo { get; set; }
    public string? FileContainer { get; set; }

    /// <summary>
    /// Null means leave the field unchanged, so this method can never clear a string field to null;
    /// an empty string, however, is written as given.
    /// </summary>
    public void ApplyTo(Participant entity)
    {
        if (ParticipantCode != null) entity.ParticipantCode = ParticipantCode;
        if (OrgCode != null) entity.OrgCode = OrgCode;
        if (IsDemo.HasValue) entity.IsDemo = IsDemo.Value;
        if (FileContainer != null) entity.FileContainer = FileContainer;
    }
}
