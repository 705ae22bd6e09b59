/*
 * CSV row for one site's unbilled network accrual over a period, split into capacity, demand,
 * standing, time-of-use, generation and total charges, with Format attributes fixing how the
 * accrual dates are laid out.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;

public class UnbilledNetworkAccrual
{
    public string SnowyPeriod { get; set; }  = string.Empty;
    
    public bool VELRANIA_NMI_YN { get; set; }

    /// <summary>
    /// Both accrual dates use day/month/year text, so a cell in another layout is misread or fails
    /// to parse.
    /// </summary>
    [Format("dd/MM/yyyy")]
    public DateTime Accrual_Start { get; set; }

    [Format("dd/MM/yyyy")]
    public DateTime Accrual_End { get; set; }
    
    /// <summary>
    /// Kept as read; nothing here derives it from the two accrual dates.
    /// </summary>
    public int NUM_OF_DAYS { get; set; }

    public string MDP { get; set; } = string.Empty;
    public string Nmi { get; set; } = string.Empty;
    public string NETWORK { get; set; } = string.Empty;
    public string NTWRK_TARIFF { get; set; } = string.Empty;
    public decimal CAPACITY_CARGE_VOLUME { get; set; }
    public decimal CAPACITY_CARGE_DOLLAR { get; set; }
    public decimal DEMAND_CHARGE_VOLUME { get; set; }
    public decimal DEMAND_CHARGE_DOLLAR { get; set; }
    public decimal STANDING_CHARGE { get; set; }
    public decimal PEAK_DEMAND_KWH { get; set; }
    public decimal PEAK_DOLLAR { get; set; }
    public decimal SHOULDER_DEMAND_KWH { get; set; }
    public decimal SHOULDER_DOLLAR { get; set; }
    public decimal OFFPEAK_DEMAND_KWH { get; set; }
    public decimal OFFPEAK_DOLLAR { get; set; }
    public decimal OTHER_DEMAND_KWH { get; set; }
    public decimal OTHER_DEMAND_DOLLAR { get; set; }
    public decimal TOTAL_DEMAND { get; set; }
    public decimal TOTAL_DEMAND_DOLLAR { get; set; }
    /// <summary>
    /// Held as text, unlike the other charge columns, which are decimals.
    /// </summary>
    public string METERING_CHARGES { get; set; } = string.Empty;
    public decimal GENERATION_KWH { get; set; }
    public decimal GENERATION_DOLLAR { get; set; }
    public string SWAP_CONTRACT { get; set; }= string.Empty;
    public bool CONTROLLED_LOAD_AT_SITE { get; set; }
    /// <summary>
    /// Stored as given, not summed from the charge columns above.
    /// </summary>
    public decimal TOTAL_ACCRUAL_DOLLAR { get; set; }
}
