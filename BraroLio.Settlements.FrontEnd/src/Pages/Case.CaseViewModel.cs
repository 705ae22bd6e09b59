/*
 * Holds the state the settlement case page shows: it is built from a case DTO and then filled in
 * by the page's loading code. The nested types split that state into case details, comparison
 * rows, the authorisation form, the region comparison tree and the file list. Comparison rows work
 * out their difference and percentage from two amounts, so only Aemo and Billed need to be set.
 * The two handlers refresh the comparison table when a tree node is selected and rebuild the tree
 * from the stored region nodes when the sort order changes, so RegionNodes must be filled before a
 * sort change is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraroLio.Settlements.FrontEnd.Models;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Settlements.FrontEnd.Utilities;

namespace BraroLio.Settlements.FrontEnd.Pages;

public partial class Case
    {
        /// <summary>
        /// The page replaces the whole instance on every load, so values set on an earlier
        /// instance, such as the selected sort order, go back to their defaults.
        /// </summary>
        public class CaseViewModel
        {
            public string OrgCode { get; set; }
            public string ParticipantCode { get; set; }
            public int ParticipantId { get; set; }
            public int SettlementCase { get; set; }
            public bool CheckAuthorised { get; set; }
            public string? AuthorisedUserName { get; set; }
            public string? AuthorisedNote { get; set; }
            public DateTime? AuthorisedDate { get; set; }
            public SettlementRunStatus RunStatusCode { get; set; }
            public string? CaseHistoryTitle { get; set; }
            public CaseInfo CurrentCaseInfo { get; set; } = new();
            public List<CaseItem> CaseHistory { get; set; } = [];
            public List<CaseCompareTableRow> CaseCompareTable { get; set; } = [];
            public AuthForm AuthFormModel { get; set; } = new();
            public CaseHierarchy CaseHierarchyData { get; set; } = new();
            public FileViewModel UploadedFilesData { get; set; } = new();
            public List<SettlementCaseCharge> CaseCharges { get; set; } = [];

            /// <summary>
            /// Gives the page a usable empty model before any case data has loaded.
            /// </summary>
            public CaseViewModel()
            {
                ParticipantCode = string.Empty;
                OrgCode = string.Empty;
                SettlementCase = 0;
            }

            /// <summary>
            /// Copies the identifying and authorisation fields from the DTO, and the detail
            /// sections start empty for the page to fill. The run status integer is cast straight
            /// to the enum, so a value with no matching member is kept as a bare number rather than
            /// rejected.
            /// </summary>
            public CaseViewModel(string orgCode, string participantCode, CaseDataDto caseDto)
            {
                ParticipantCode = participantCode;
                OrgCode = orgCode;
                SettlementCase = caseDto.SettlementCase;
                CheckAuthorised = caseDto.CheckAuthorised;
                AuthorisedDate = caseDto.AuthorisedDate;
                AuthorisedUserName = caseDto.AuthorisedUserName;
                AuthorisedNote = caseDto.AuthorisedNote;
                RunStatusCode = (SettlementRunStatus)caseDto.RunStatusCode;
                ParticipantId = caseDto.ParticipantId;
                CurrentCaseInfo = new CaseInfo();
                CaseHistory = [];
                CaseCompareTable = [];
            }

            /// <summary>
            /// Builds the case route, so org "X", participant "P1" and case 42 give
            /// "/org/X/settlements/case/P1/42".
            /// </summary>
            public static string GetCaseHref(string orgCode, string participantCode, int settlementCase)
                => $"/org/{orgCode}/settlements/case/{participantCode}/{settlementCase}";

            /// <summary>
            /// Week page route, used as the fallback link when a calendar entry has no case.
            /// </summary>
            public static string GetWeekHref(string orgCode, string participantCode, int year, int week)
                => $"/org/{orgCode}/settlements/week/{participantCode}/{year}/{week}";

            /// <summary>
            /// Maps each difference of the selected node to a row, with the market value as Aemo
            /// and a missing market or billed value as 0. A null node, or one with no differences,
            /// leaves an empty table, and the title is set in both cases.
            /// </summary>
            public void OnSelectedTreeNodeChanged(TreeNodeModel? node)
            {
                CaseHierarchyData.ComparisonTableTitle = SettlementDiffItemDtoHelper.GetCompareTitle(node!);
                if (node != null && node.Data.Differences.Count > 0)
                {
                    CaseHierarchyData.ComparisonTable = node.Data.Differences.Select(i =>
                        new CaseCompareTableRow()
                        {
                            SortOrder = i.SortOrder,
                            Description = i.Label + " " + i.Unit,
                            Aemo = i.Market ?? 0,
                            Billed = i.Billed ?? 0
                        }).ToList();
                }
                else
                {
                    CaseHierarchyData.ComparisonTable = [];
                }
            }

            /// <summary>
            /// Rebuilds only the visible tree from the RegionNodes built at load, so the grouped
            /// data is not fetched again.
            /// </summary>
            public void OnSortOrderChanged(int option)
            {
                CaseHierarchyData.SelectedSortOrder = option;
                CaseHierarchyData.ComparisonTreeNodes = new TreeNodeModelFactory()
                    .CreateRegionTreeNodes(CaseHierarchyData.RegionNodes, option).Children;
            }

            public class CaseInfo
            {
                public int SettlementCase { get; set; }
                public DateTime FromDate { get; set; }
                public DateTime ToDate { get; set; }
                public int Year { get; set; }
                public int WeekNo { get; set; }
                public bool IsMeterDataLoaded { get; set; }
                public int BillRun { get; set; }
                /// <summary>
                /// Joins year, week, bill run and participant with slashes, so week 12, bill run 3
                /// and participant "P1" end in "12/3/P1".
                /// </summary>
                public string InvoiceId => $"{Year}/{WeekNo}/{BillRun}/{Participant}";
                public DateOnly? ReceivedDate { get; set; }
                public decimal AemoSettlementExGst { get; set; }
                public decimal AemoSettlementGst { get; set; }
                public decimal AemoSettlementIncGst => AemoSettlementExGst + AemoSettlementGst;
                public decimal Reallocation { get; set; }
                /// <summary>
                /// Ex-GST 1000 plus GST 100 is 1100, and a reallocation of 50 leaves 1050 payable.
                /// </summary>
                public decimal PayableToAemo => AemoSettlementIncGst - Reallocation;
                public string Status { get; set; } = string.Empty;
                public string Participant { get; set; } = string.Empty;
                public string SSFileUrl { get; set; } = string.Empty;
                public string SRFileUrl { get; set; } = string.Empty;
            }

            public class CaseCompareTableRow
            {
                public int SortOrder { get; set; }
                public decimal Aemo { get; set; }
                public decimal Billed { get; set; }
                public decimal Difference => Aemo - Billed;

                /// <summary>
                /// Difference relative to the mean of the two amounts: Aemo 110 and Billed 90 give
                /// 20 / 100 = 0.2.
                /// </summary>
                public decimal Percentage
                {
                    get
                    {
                        // A zero sum would divide by zero, so the result is 0. This also covers
                        // amounts that cancel out, such as 5 and -5.
                        if (Aemo + Billed == 0)
                        {
                            return 0;
                        }

                        return (Aemo - Billed) / ((Aemo + Billed) / 2);
                    }
                }

                /// <summary>
                /// 0.2 becomes "20.00"; the decimal separator follows the current culture.
                /// </summary>
                public string PercentageText => (Percentage * 100).ToString("0.00");
                public bool IsVisible { get; set; } = true;
                public string Description { get; set; } = string.Empty;
            }

            public class AuthForm
            {
                public bool? CheckAuthorised { get; set; }
                public DateTime? AuthorisedDate { get; set; }
                public string? AuthorisedUserName { get; set; } = string.Empty;
                public string? AuthorisedNote { get; set; } = string.Empty;
            }

            public class CaseHierarchy
            {
                public HashSet<TreeNodeModel> ComparisonTreeNodes { get; set; } = [];
                public List<CaseCompareTableRow> ComparisonTable { get; set; } = [];
                public string ComparisonTableTitle { get; set; } = "Settlement Comparison";
                public List<ISettlementComparisonNode> RegionNodes { get; set; } = [];
                /// <summary>
                /// Starts at 1, the same order the page uses when it first builds the tree.
                /// </summary>
                public int SelectedSortOrder { get; set; } = 1;
            }

            public class FileViewModel
            {
                public List<UploadFileModel> FileList { get; set; } = [];
            }
        }
    }
