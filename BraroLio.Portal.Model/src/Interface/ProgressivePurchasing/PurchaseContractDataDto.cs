/*
 * Holds one purchase contract's full data, including its products, and builds it from a
 * PurchaseContract entity through an explicit conversion. The conversion copies the contract's
 * fields, maps each product with its market id and code, and turns the stored date-period text
 * into an enum with GetDatePeriodEnum. It also swaps the creator and modifier login ids for the
 * logins' names. IPurchaseContract uses this type as the data argument of its shared entity
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseContractDataDto
{
    public int PurchaseContractId { get; set; }
    public string ContractNumber { get; set; } = string.Empty;
    /// <summary>
    /// Products has no initializer, so it is null on a new instance until assigned, while the
    /// conversion from PurchaseContract always fills it with one entry per entity product.
    /// </summary>
    public List<PpProductDataDto> Products { get; set; }

    public virtual string ProductName { get; set; } = string.Empty;
    public PurchaseContractProductTypeEnum PurchaseContractProductType { get; set; }
    public virtual int PpGroupId { get; set; }
    /// <summary>
    /// The conversion fills this from the purchase group's name and turns a null name into empty
    /// text.
    /// </summary>
    public virtual string PpGroupName { get; set; } = string.Empty;
    public bool Active { get; set; }
    /// <summary>
    /// The conversion reads this from the entity's ContracteFromDate property.
    /// </summary>
    public DateOnly ContractFromDate { get; set; }
    public DateOnly ContractToDate { get; set; }

    public TimeOnly? SubmitTime { get; set; }
    public TimeOnly? ResponseTime { get; set; }
    /// <summary>
    /// ForceNominationDays is the only nomination setting that is not nullable, so it always
    /// carries a number, with zero as its default.
    /// </summary>
    public int ForceNominationDays { get; set; }
    public decimal? RetailMargin { get; set; }
    public int? MaxNominations { get; set; }
    public int? MaxVolumePerNomination { get; set; }
    public int? VolumeIncrement { get; set; }
    /// <summary>
    /// RiskPercentage and MandatoryPercentage are whole numbers, while RiskMargin and
    /// PricePerCertificate are decimals.
    /// </summary>
    public int? RiskPercentage { get; set; }
    public decimal? RiskMargin { get; set; }
    public int? MandatoryPercentage { get; set; }

    public decimal? PricePerCertificate { get; set; }
    public string? Region { get; set; }
    /// <summary>
    /// The contract entity stores the period as text, and the conversion maps it to this enum
    /// through GetDatePeriodEnum.
    /// </summary>
    public ProductPeriodEnum? DatePeriod { get; set; }
    /// <summary>
    /// The conversion copies this from the entity's ContractStatus property.
    /// </summary>
    public PPStatusEnum? Status { get; set; }

    /// <summary>
    /// CreatedBy holds the creating login's name, not its id, read from CreatedByLogin.
    /// </summary>
    public string CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }

    /// <summary>
    /// Although it defaults to empty text, the conversion sets it to null when the contract has no
    /// ModifiedByLoginId. A caller that reads it should therefore expect null for a contract that
    /// was never modified.
    /// </summary>
    public string UpdatedBy { get; set; } = string.Empty;
    /// <summary>
    /// The conversion copies this from ModifiedTimeStampUtc, which
    /// PurchaseContractUpdateDto.ApplyTo stamps with DateTime.UtcNow on every update.
    /// </summary>
    public DateTime? UpdatedDate { get; set; }

    /// <summary>
    /// The conversion does not touch this list, so a converted contract carries an empty period
    /// list until a caller adds to it.
    /// </summary>
    public List<PurchaseContractPeriodDataDto> PurchaseContractPeriods { get; set; } = new List<PurchaseContractPeriodDataDto>();

    /// <summary>
    /// Needs Products with each Market, PurchaseGroup and CreatedByLogin loaded, and UpdatedByLogin
    /// whenever ModifiedByLoginId is set; any missing one throws a null reference here.
    /// </summary>
    public static explicit operator PurchaseContractDataDto(PurchaseContract source)
    {
        // ProductName and PpGroupId come from separate sources; ProductName,
        // PurchaseContractProductType and PurchaseContractPeriods are not set, so they keep their
        // defaults of empty text, the enum default and an empty list.
        return new PurchaseContractDataDto
        {
            ContractNumber = source.ContractNumber,
            Products = source.Products.Select(PpProductDataDto).ToList(),
            PpGroupId = source.PurchaseGroupId,
            PpGroupName = source.PurchaseGroup.PurchaseGroupName ?? "",
            Active = source.Active,
            ContractFromDate = source.ContracteFromDate,
            ContractToDate = source.ContractToDate,
            SubmitTime = source.SubmitTime,
            ResponseTime = source.ResponseTime,
            ForceNominationDays = source.ForceNominationDays,
            RetailMargin = source.RetailMargin,
            MaxNominations = source.MaxNominations,
            MaxVolumePerNomination = source.MaxVolumePerNomination,
            VolumeIncrement = source.VolumeIncrement,
            Region = source.Region,
            DatePeriod = source.DatePeriod.GetDatePeriodEnum(),
            CreatedBy = source.CreatedByLogin.Name,
            CreatedDate = source.CreatedDateTimeUtc,
            UpdatedBy = source.ModifiedByLoginId != null ? source.UpdatedByLogin.Name : null,
            UpdatedDate = source.ModifiedTimeStampUtc,
            PurchaseContractId = source.PurchaseContractId,
            Status = source.ContractStatus,
            RiskPercentage = source.RiskPercentage,
            RiskMargin = source.RiskMargin,
            PricePerCertificate = source.PricePerCertificate,
            MandatoryPercentage = source.MandatoryPercentage
        };

        // Local mapper for each product; it leaves IconUrl unset and ProductPeriods empty.
        PpProductDataDto PpProductDataDto(Product product) =>
            new PpProductDataDto
            {
                ProductId = product.ProductId,
                Region = product.Region,
                Scheme = product.Scheme,
                ProductCode = product.ProductCode,
                ProductName = product.ProductName,
                AvailableFrom = product.AvailableFrom,
                AvailableTo = product.AvailableTo,
                Active = product.Active,
                ProductDatePeriod = product.DatePeriod.GetDatePeriodEnum(),
                Unit = product.Unit,
                ProductStatus = product.ProductStatus,
                TradingEndDays = product.TradingEndDays,
                TradingStartDate = product.TradingStartDate,
                Market = new MarketDataDto
                {
                    MarketId = product.Market.MarketId,
                    MarketCode = product.Market.MarketCode
                }
            };
    }
}
