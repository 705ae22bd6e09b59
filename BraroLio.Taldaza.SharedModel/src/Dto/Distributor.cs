/*
 * Moves distributor data between the Distributor entity and its DTOs. Reads use an explicit cast
 * to a data DTO, or a projection over an IQueryable that builds list items inside the caller's
 * query. Updates are partial: only the non-null fields of the update DTO overwrite the entity.
 * Creation writes every field, takes the organisation id from the caller rather than the DTO, and
 * uses the code as the name when no name is given.
 */
using System;
using System.Linq;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class DistributorDataDto
    {
        public string DistributorCode { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Abn { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        public int DistributorId { get; set; }
        public bool AllowOutboundTransaction { get; set; }
        public bool TransactionPreApprovalRequired { get; set; }

        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }

        /// <summary>
        /// AllowOutboundTransaction and TransactionPreApprovalRequired are copied from the entity;
        /// a null AllowOutboundTransaction maps to false.
        /// </summary>
        public static explicit operator DistributorDataDto(Models.Distributor v)
        {
            return new DistributorDataDto()
            {
                DistributorId = v.DistributorId,
                DistributorCode = v.DistributorCode,
                Description = v.Description,
                JurisdictionId = v.JurisdictionId,
                Name = v.Name,
                Abn = v.Abn,
                AllowOutboundTransaction = v.AllowOutboundTransaction == true,
                TransactionPreApprovalRequired = v.TransactionPreApprovalRequired,
            };
        }
    }

    public class DistributorItemDto
    {
        public string Name { get; set; } = string.Empty;
        public string Abn { get; set; } = string.Empty;
        public string DistributorCode { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        public int DistributorId { get; set; }
        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }

        public eTaldazaParticipantType Type { get; set; }

        /// <summary>
        /// Takes and returns IQueryable, so nothing runs until the caller enumerates the result.
        /// The projection is composed into the caller's query rather than applied to loaded
        /// entities.
        /// </summary>
        public static IQueryable<DistributorItemDto> Select(IQueryable<Distributor> source)
        {
            return source.Select(v => new DistributorItemDto()
            {
                DistributorId = v.DistributorId,
                DistributorCode = v.DistributorCode,
                Description = v.Description,
                JurisdictionId = v.JurisdictionId,
                Name = v.Name,
                Abn = v.Abn,
                Type = v.Type,
            });
        }
        /// <summary>
        /// Equality is decided by Name alone. If the argument is null or not a DistributorItemDto,
        /// item?.Name is null, so it counts as equal only when this item's Name is also null.
        /// </summary>
        public override bool Equals(object o)
        {
            var item = o as DistributorItemDto;
            return item?.Name == this.Name;
        }

        public override int GetHashCode()
        {
            // The hash comes from DistributorCode and is 0 when the code is null.
            return this.DistributorCode?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            // Text form is just the code; Name and the other fields are left out.
            return this.DistributorCode;
        }


    }
    /// <summary>
    /// Every field except DistributorId is nullable, and null means "leave the entity's value
    /// unchanged" in ApplyTo.
    /// </summary>
    public class DistributorUpdateDto
    {
        public int DistributorId { get; set; }

        public bool? AllowOutboundTransaction { get; set; }

        public bool? TransactionPreApprovalRequired { get; set; }

        public string? Name { get; set; }
        public string? Abn { get; set; }

        public string? DistributorCode { get; set; }

        public string? Description { get; set; }

        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }

        /// <summary>
        /// DistributorId is always written. Each other property is copied only when non-null, so a
        /// DTO with only Name = "X" changes the id and the name and nothing else. This method can
        /// never set a field back to null.
        /// </summary>
        public void ApplyTo(Distributor entity)
        {
            entity.DistributorId = this.DistributorId;
            if (DistributorCode != null)
            {
                entity.DistributorCode = this.DistributorCode;
            }
            if (Description != null)
            {
                entity.Description = this.Description;
            }
            if (JurisdictionId != null)
            {
                entity.JurisdictionId = this.JurisdictionId;
            }
            if (Name != null)
            {
                entity.Name = this.Name;
            }
            if (Abn != null)
            {
                entity.Abn = this.Abn;
            }
            if (AllowOutboundTransaction != null)
            {
                // The nullable value is assigned directly because the entity field accepts a
                // nullable bool.
                entity.AllowOutboundTransaction = AllowOutboundTransaction;
            }
            if (TransactionPreApprovalRequired != null)
            {
                // Here .Value is needed because the entity field is a plain bool, as the explicit
                // cast above also shows.
                entity.TransactionPreApprovalRequired = TransactionPreApprovalRequired.Value;
            }
        }
    }

    public class DistributorCreateDto
    {
        public string Name { get; set; }
        public string Abn { get; set; }

        public bool AllowOutboundTransaction { get; set; }

        public bool TransactionPreApprovalRequired { get; set; }

        public string DistributorCode { get; set; }

        public string Description { get; set; } = string.Empty;

        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }

        /// <summary>
        /// orgId comes from the caller, not the DTO. A null or empty Name falls back to the code:
        /// Name "" with code "AB12" gives Name "AB12". JurisdictionId is written only when
        /// supplied, so otherwise the entity keeps the value it already has.
        /// </summary>
        public void ApplyTo(Distributor entity, int orgId)
        {
            entity.DistributorCode = this.DistributorCode;
            entity.Description = this.Description;
            entity.OrgId = orgId;
            entity.Name = string.IsNullOrEmpty(Name) ? this.DistributorCode : Name;
            entity.Abn = Abn;
            entity.AllowOutboundTransaction = AllowOutboundTransaction;
            entity.TransactionPreApprovalRequired = TransactionPreApprovalRequired;
            if (JurisdictionId != null)
            {
                entity.JurisdictionId = JurisdictionId;
            }
        }
    }

}
