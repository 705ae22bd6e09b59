/*
 * Loads one participant's settlement case and turns the service data into the CaseViewModel that
 * the markup binds to. OnParametersSetAsync resolves the settlement service and calls
 * LoadCaseModel only when the route's participant or case differs from what was last loaded.
 * LoadCaseModel fetches the case hierarchy, the uploaded and exported files and the charge
 * summaries, and builds a new model in one pass; the file and charge calls rely on _caseId being
 * set first. Uploading a file and authorising the case both go back through the service and
 * refresh the model, and load and update failures are reported through _errorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Settlements.FrontEnd.Models;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Settlements.FrontEnd.Utilities;
using BraroLio.Common.Extensions; // For GetDescription()

namespace BraroLio.Settlements.FrontEnd.Pages;

[Authorize]
[Route("/Org/{OrgCode}/settlements/case/{participantCode}/{settlementcase:int}")]
public partial class Case: ComponentBase
    {
        private const string DownloadIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M19,9h-4V3H9v6H5l7,7L19,9z\"/></g>";

        /// <summary>
        /// ParticipantCode is uppercased on every parameter set, so links and service calls use the
        /// uppercase form.
        /// </summary>
        [Parameter] public string? OrgCode { get; set; }
        [Parameter] public string? ParticipantCode { get; set; }
        [Parameter] public int SettlementCase { get; set; }

        [Inject] private ISettlementOrgClientServiceProvider SettlementClient { get; set; } = null!;
        /// <summary>
        /// Stays null until OnParametersSetAsync resolves it. Methods that may run earlier check
        /// for null, while the load and update paths assume it is set.
        /// </summary>
        private ISettlementService? SettlementService { get; set; }

        /// <summary>
        /// Replaced as a whole by each load, so the markup must read it afresh rather than keep
        /// nested objects.
        /// </summary>
        private CaseViewModel _model = new();
        private string _title = null!;
        /// <summary>
        /// Internal case id from the DTO, used for charge summaries and exported files, while the
        /// route's SettlementCase number keys the other service calls.
        /// </summary>
        private int _caseId;
        private int _participantId;
        private string _errorMessage = string.Empty;
        /// <summary>
        /// Together with the two fields below, this records what was loaded last, so parameter sets
        /// for the same route do not fetch again.
        /// </summary>
        private bool _isDataLoaded;
        private string? _loadedParticipantCode;
        private int _loadedSettlementCase;

        /// <summary>
        /// Sets a provisional title from the route values; LoadCaseModel replaces it with one that
        /// adds week, year and status.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            ParticipantCode = ParticipantCode.ToUpper();
            _title = $"Case {SettlementCase} {ParticipantCode}";
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnInitializedAsync();
            SettlementService = await SettlementClient.GetSettlementService();

            // Reloads on the first visit or when the same component instance moves to another case
            // or participant. Because ParticipantCode is already uppercased, a route that differs
            // only in letter case does not trigger a reload.
            if (!_isDataLoaded || _loadedSettlementCase != SettlementCase || _loadedParticipantCode != ParticipantCode)
            {
                try
                {
                    // Cleared before the attempt so that a successful load after an earlier
                    // failure removes the old message.
                    _errorMessage = string.Empty;
                    var data = await SettlementService!.GetCaseAsync(ParticipantCode!, SettlementCase);
                    await LoadCaseModel(data);
                    // Set only after LoadCaseModel finishes. If it throws, the loaded values keep
                    // their previous contents and the next parameter set tries again.
                    _isDataLoaded = true;
                    _loadedParticipantCode = ParticipantCode;
                    _loadedSettlementCase = SettlementCase;
                } catch (System.Exception)
                {
                    // The exception is not rethrown; the page keeps whatever model it had and
                    // shows this message.
                    _errorMessage = "Error loading Case data. Please try again later.";
                }
            }
        }

        private async Task LoadCaseModel(CaseDataDto caseModelDto)
        {
            _caseId = caseModelDto.CaseId;
            _participantId = caseModelDto.ParticipantId;
            _title = $"Case {SettlementCase} {ParticipantCode} Wk:{caseModelDto.Weekno}-{caseModelDto.ContractYear} {caseModelDto.SettlementStatus} ";
            _caseId = caseModelDto.CaseId;

            var diff = await SettlementService!.GetCaseHierarchy(ParticipantCode!, SettlementCase);
            // Groups the flat hierarchy rows into regions, then areas within each region, then
            // TNIs within each area. At each level the difference items come from all rows in that
            // group, so a region's figures cover every area and TNI beneath it.
            var regionData = diff.GroupBy(x => x.Region);
            List<ISettlementComparisonNode> regionNodes = [];
            foreach (var region in regionData)
            {
                var regionNode = new SettlementComparisonRegionDto
                {
                    Region = region.Key
                };
                regionNode.RegionDifferences =
                    SettlementDiffItemDtoHelper.GenerateSettlementDiffItems(region.ToList());


                var areaData = region.GroupBy(x => x.Area);
                var areaNodes = new List<SettlementComparisonAreaDto>();

                foreach (var area in areaData)
                {
                    var areaNode = new SettlementComparisonAreaDto
                    {
                        Area = area.Key
                    };
                    areaNode.AreaDifferences = SettlementDiffItemDtoHelper.GenerateSettlementDiffItems(area.ToList());

                    var tniData = area.GroupBy(x => x.Tni);
                    var tniNodes = new List<SettlementComparisonTniDto>();

                    foreach (var tni in tniData)
                    {
                        var tniNode = new SettlementComparisonTniDto
                        {
                            Tni = tni.Key
                        };
                        tniNode.TniDifferences = SettlementDiffItemDtoHelper.GenerateSettlementDiffItems(tni.ToList());
                        tniNodes.Add(tniNode);
                    }

                    areaNode.TransmissionNodes = tniNodes;
                    areaNodes.Add(areaNode);
                }

                regionNode.Areas = areaNodes;
                regionNodes.Add(regionNode);
            }

            var regionTreeFactory = new TreeNodeModelFactory();
            // Sort order 1 matches the default that CaseHierarchy.SelectedSortOrder starts with.
            var regionTree = regionTreeFactory.CreateRegionTreeNodes(regionNodes, 1);

            // Exported files are looked up by _caseId, so this call must come after _caseId is set
            // above.
            var uploadFileList = await GetUploadedFiles();
            // A new model drops state from any earlier load, such as a node's comparison table or
            // a changed sort order.
            _model = new CaseViewModel(OrgCode!, ParticipantCode!, caseModelDto);
            _model.UploadedFilesData = new CaseViewModel.FileViewModel { FileList = uploadFileList };
            _model.CaseHierarchyData = new CaseViewModel.CaseHierarchy
            {
                ComparisonTreeNodes = regionTree.Children,
                RegionNodes = regionNodes
            };

            // Preselects the first region, so its differences fill the table and its title
            // replaces the default. With no regions the table stays empty under the default title.
            if (regionTree.Children.Count > 0)
            {
                _model.CaseHierarchyData.ComparisonTable = regionTree.Children.First().Data.Differences.Select(i =>
                    new CaseViewModel.CaseCompareTableRow()
                    {
                        SortOrder = i.SortOrder,
                        Description = i.Label + " " + i.Unit,
                        Aemo = i.Market ?? 0,
                        Billed = i.Billed ?? 0
                    }).ToList();
                _model.CaseHierarchyData.ComparisonTableTitle = SettlementDiffItemDtoHelper.GetCompareTitle(regionTree.Children.First());
            }

            // The invoice received date keeps only its calendar day, and missing invoice amounts
            // count as 0, so PayableToAemo still computes.
            _model.CurrentCaseInfo = new CaseViewModel.CaseInfo
            {
                SettlementCase = caseModelDto.SettlementCase,
                FromDate = caseModelDto.Calendar.Startdate,
                ToDate = caseModelDto.Calendar.Enddate,
                Status = caseModelDto.SettlementStatus,
                Year = caseModelDto.ContractYear,
                WeekNo = caseModelDto.Weekno,
                BillRun = caseModelDto.BillRunNumber,
                Participant = caseModelDto.Participant.ParticipantCode,
                IsMeterDataLoaded = caseModelDto.InitialMeterDataLoaded,
                ReceivedDate = caseModelDto.AemoInvoiceReceived.HasValue
                    ? new DateOnly(caseModelDto.AemoInvoiceReceived.Value.Year,
                        caseModelDto.AemoInvoiceReceived.Value.Month,
                        caseModelDto.AemoInvoiceReceived.Value.Day)
                    : null,
                AemoSettlementExGst = caseModelDto.AemoInvoiceExGst ?? 0,
                AemoSettlementGst = caseModelDto.AemoInvoiceGst ?? 0,
                Reallocation = caseModelDto.AemoInvoiceReallocation ?? 0
            };

            // Must come after the CurrentCaseInfo assignment above, because it writes the file
            // URLs into that object; run earlier, the new CaseInfo would overwrite them.
            UpdateFileUrls();

            _model.AuthFormModel = new CaseViewModel.AuthForm
            {
                CheckAuthorised = caseModelDto.CheckAuthorised,
                AuthorisedDate = caseModelDto.AuthorisedDate,
                AuthorisedUserName = caseModelDto.AuthorisedUserName,
                AuthorisedNote = caseModelDto.AuthorisedNote
            };

            // Fixed rows: pre-UFE and UFE figures, then totals. The MWh total adds the pre-UFE and
            // UFE values on each side, so 100 + 5 against 98 + 4 gives 105 and 102, while the
            // dollar total takes its own DTO fields instead of a sum.
            _model.CaseCompareTable =
            [
                new CaseViewModel.CaseCompareTableRow()
                {
                    Description = "Pre UFE MWh",
                    Aemo = caseModelDto.TotalSettlementMwh,
                    Billed = caseModelDto.TotalMeterDataMwh
                },
                new CaseViewModel.CaseCompareTableRow()
                {
                    Description = "Pre UFE $",
                    Aemo = caseModelDto.PreUfeAemoTotalDollars,
                    Billed = caseModelDto.PreUfeBillingTotalDollars
                },
                new CaseViewModel.CaseCompareTableRow()
                {
                    Description = "UFE MWh",
                    Aemo = caseModelDto.UfeAemoTotalMwh,
                    Billed = caseModelDto.UfeBillingTotalMwh
                },
                new CaseViewModel.CaseCompareTableRow()
                {
                    Description = "UFE $",
                    Aemo = caseModelDto.UfeAemoTotalDollars,
                    Billed = caseModelDto.UfeBillingTotalDollars
                },
                new CaseViewModel.CaseCompareTableRow()
                {
                    Description = "Total Settlement MWh",
                    Aemo = caseModelDto.TotalSettlementMwh + caseModelDto.UfeAemoTotalMwh,
                    Billed = caseModelDto.TotalMeterDataMwh + caseModelDto.UfeBillingTotalMwh
                },
                new CaseViewModel.CaseCompareTableRow()
                {
                    Description = "Total Settlement $",
                    Aemo = caseModelDto.TotalSettlementDraveDorst,
                    Billed = caseModelDto.DollarBillingTotal
                }
            ];

            // Links to this case's revision 2 and revision 1 come first when the DTO has them. The
            // calendar milestones follow in a fixed order: preliminary, final, payment date,
            // revision 1, revision 2.
            _model.CaseHistory = [];
            if (caseModelDto.Rev2SettlementCase?.SettlementCase != null)
            {
                _model.CaseHistory.Add(new CaseItem
                {
                    SettlementCase = caseModelDto.Rev2SettlementCase.SettlementCase,
                    DueDate = caseModelDto.Rev2SettlementCase.Startdate,
                    RunStatusCode = SettlementRunStatus.CaseRevision2,
                    Description = $"30 Week Rev2: {caseModelDto.Rev2SettlementCase.Weekno}-{caseModelDto.Rev2SettlementCase.ContractYear}",
                    Href = CaseViewModel.GetCaseHref(
                        OrgCode!,
                        ParticipantCode!,
                        caseModelDto.Rev2SettlementCase.SettlementCase
                    )
                });
            }

            if (caseModelDto.Rev1SettlementCase?.SettlementCase != null)
            {
                _model.CaseHistory.Add(new CaseItem
                {
                    SettlementCase = caseModelDto.Rev1SettlementCase.SettlementCase,
                    DueDate = caseModelDto.Rev1SettlementCase.Startdate,
                    RunStatusCode = SettlementRunStatus.CaseRevision1,
                    Description = $"20 Week Rev1: {caseModelDto.Rev1SettlementCase.Weekno}-{caseModelDto.Rev1SettlementCase.ContractYear}",
                    Href = CaseViewModel.GetCaseHref(
                        OrgCode!,
                        ParticipantCode!,
                        caseModelDto.Rev1SettlementCase.SettlementCase
                    )
                });
            }

            // Takes the first calendar case with the preliminary status. When there is none the
            // entry still appears, with no case number and a link to the week page.
            var cData = caseModelDto.Calendar.Cases
                .Where(x => x.RunStatusCode == (int)SettlementRunStatus.CasePreliminaryStatement)
                .FirstOrDefault();
            _model.CaseHistory.Add(new CaseItem
            {
                SettlementCase = cData?.SettlementCase,
                DueDate = caseModelDto.Calendar.PreliminaryStatementDate,
                RunStatusCode = SettlementRunStatus.CasePreliminaryStatement,
                Description = SettlementRunStatus.CasePreliminaryStatement.GetDescription(),
                Href = cData != null
                    ? CaseViewModel.GetCaseHref(
                        OrgCode!,
                        ParticipantCode!,
                        cData.SettlementCase
                    )
                    : CaseViewModel.GetWeekHref(
                        OrgCode!,
                        ParticipantCode!,
                        caseModelDto.ContractYear,
                        caseModelDto.Weekno
                    )
            });

            cData = caseModelDto.Calendar.Cases
                .Where(x => x.RunStatusCode == (int)SettlementRunStatus.CaseFinalStatement)
                .FirstOrDefault();
            _model.CaseHistory.Add(new CaseItem
            {
                SettlementCase = cData?.SettlementCase,
                DueDate = caseModelDto.Calendar.FinalStatementDate,
                RunStatusCode = SettlementRunStatus.CaseFinalStatement,
                Description = SettlementRunStatus.CaseFinalStatement.GetDescription(),
                Href = cData != null
                    ? CaseViewModel.GetCaseHref(
                        OrgCode!,
                        ParticipantCode!,
                        cData.SettlementCase
                    )
                    : CaseViewModel.GetWeekHref(
                        OrgCode!,
                        ParticipantCode!,
                        caseModelDto.ContractYear,
                        caseModelDto.Weekno
                    )
            });

            // Payment date has no case of its own, so it always links to the week page and leaves
            // RunStatusCode at its default.
            _model.CaseHistory.Add(new CaseItem
            {
                SettlementCase = null,
                DueDate = caseModelDto.Calendar.PaymentDate,
                Description = "Payment Date",
                Href = CaseViewModel.GetWeekHref(OrgCode!, ParticipantCode!,
                    caseModelDto.ContractYear, caseModelDto.Weekno)
            });

            cData = caseModelDto.Calendar.Cases
                .Where(x => x.RunStatusCode == (int)SettlementRunStatus.CaseRevision1)
                .FirstOrDefault();
            _model.CaseHistory.Add(new CaseItem
            {
                SettlementCase = cData?.SettlementCase,
                DueDate = caseModelDto.Calendar.Revision1StatementDate,
                RunStatusCode = SettlementRunStatus.CaseRevision1,
                Description = SettlementRunStatus.CaseRevision1.GetDescription(),
                Href = cData != null
                    ? CaseViewModel.GetCaseHref(
                        OrgCode!,
                        ParticipantCode!,
                        cData.SettlementCase
                    )
                    : CaseViewModel.GetWeekHref(
                        OrgCode!,
                        ParticipantCode!,
                        caseModelDto.ContractYear,
                        caseModelDto.Weekno
                    )
            });

            cData = caseModelDto.Calendar.Cases
                .Where(x => x.RunStatusCode == (int)SettlementRunStatus.CaseRevision2)
                .FirstOrDefault();
            _model.CaseHistory.Add(new CaseItem
            {
                SettlementCase = cData?.SettlementCase,
                DueDate = caseModelDto.Calendar.Revision2StatementDate,
                RunStatusCode = SettlementRunStatus.CaseRevision2,
                Description = SettlementRunStatus.CaseRevision2.GetDescription(),
                Href = cData != null
                    ? CaseViewModel.GetCaseHref(
                        OrgCode!,
                        ParticipantCode!,
                        cData.SettlementCase
                    )
                    : CaseViewModel.GetWeekHref(
                        OrgCode!,
                        ParticipantCode!,
                        caseModelDto.ContractYear,
                        caseModelDto.Weekno
                    )
            });

            // Each end of the period is shown as a two-digit day and an abbreviated month name,
            // formatted with the current culture.
            _model.CaseHistoryTitle =
                $"Case History Wk:{_model.CurrentCaseInfo.WeekNo}-{_model.CurrentCaseInfo.Year}  {_model.CurrentCaseInfo.FromDate:dd-MMM} to {_model.CurrentCaseInfo.ToDate:dd-MMM}";

            if (SettlementService != null)
            {
                // Charges are keyed by the internal case id, not the route's case number.
                var chargeSummaryDtos = await SettlementService.GetCaseChargesSummary(_caseId);
                _model.CaseCharges = chargeSummaryDtos.Select(x => new SettlementCaseCharge()
                {
                    ChargeName = x.ChargeGroupName,
                    ChargeGroupNumber = x.Num,
                    MainGstExclusive = x.ExGst,
                    MainGstInclusive = x.IncGst,
                    MainGstAmount = x.Gst,
                    RevisionGstExclusive = x.RevisionExGst,
                    RevisionGstInclusive = x.RevisionInGst,
                    RevisionGstAmount = x.RevisionGst,
                    TotalGstExclusive = x.TotalExGst,
                    TotalGstInclusive = x.TotalIncGst,
                    TotalGstAmount = x.TotalGst
                }).ToList();
            }
        }

        /// <summary>
        /// Uploads under the route's participant and case, then fetches the whole list again rather
        /// than appending, so the ordering and the single finance summary rule of GetUploadedFiles
        /// still hold. Nothing happens while the service is unresolved.
        /// </summary>
        private async Task UploadFiles(UploadFileModel file)
        {
            if (SettlementService != null)
            {
                await SettlementService.UploadFile(
                    ParticipantCode!,
                    SettlementCase,
                    file.Name,
                    file.FileStream!,
                    (int)file.Type
                );

                _model.UploadedFilesData.FileList = await GetUploadedFiles();

                // Recomputes the summary and reconciliation URLs from the new list; a type that is
                // not found leaves the previous URL in place.
                UpdateFileUrls();
            }
        }

        /// <summary>
        /// Builds the list in a fixed order: the newest finance summary, then every other uploaded
        /// file, then the exported files. Returns an empty list while the service is null.
        /// </summary>
        private async Task<List<UploadFileModel>> GetUploadedFiles()
        {
            var uploadedFileList = new List<UploadFileModel>();

            if (SettlementService != null)
            {
                var uploadedFiles = await SettlementService.GetCaseUploadedFiles(ParticipantCode!, SettlementCase);

                // Keeps only the finance summary with the latest UploadDate; earlier uploads of
                // that type are not listed.
                var finStatementFile = uploadedFiles.Where(x => x.FileType == (int)UploadFileType.SettlementFinanceSummary)
                    .MaxBy(x => x.UploadDate);
                if (finStatementFile != null)
                {
                    // A missing upload date becomes DateTime.MinValue here and in the loop below.
                    uploadedFileList.Add(new UploadFileModel
                    {
                        Name = finStatementFile.FileName,
                        Type = UploadFileType.SettlementFinanceSummary,
                        Url = finStatementFile.FileUrl,
                        Uploaded = finStatementFile.UploadDate ?? DateTime.MinValue
                    });
                }

                foreach (var file in uploadedFiles.Where(x => x.FileType != (int)UploadFileType.SettlementFinanceSummary))
                {
                    uploadedFileList.Add(new UploadFileModel
                    {
                        Name = file.FileName,
                        Type = (UploadFileType)file.FileType,
                        Url = file.FileUrl,
                        Uploaded = file.UploadDate ?? DateTime.MinValue
                    });
                }

                var exportedFiles = await SettlementService.Export.GetExportedFiles(_caseId);
                foreach (var file in exportedFiles)
                {
                    // Every exported file is listed with type Other, whatever its content.
                    uploadedFileList.Add(new UploadFileModel
                    {
                        Name = file.FileName,
                        Type = UploadFileType.Other,
                        Url = file.FileUrl,
                        Uploaded = file.LastExported
                    });
                }
            }

            return uploadedFileList;
        }

        /// <summary>
        /// Takes the first file of each type in list order. With no match the URL keeps its
        /// existing value, which is empty on a fresh CaseInfo.
        /// </summary>
        private void UpdateFileUrls()
        {
            var summaryFile = _model.UploadedFilesData.FileList
                .FirstOrDefault(x => x.Type == UploadFileType.SettlementSummary);
            if (summaryFile != null)
            {
                _model.CurrentCaseInfo.SSFileUrl = summaryFile.Url;
            }

            var reconciliationFile = _model.UploadedFilesData.FileList.FirstOrDefault(x => x.Type == UploadFileType.SettlementReconciliation);
            if (reconciliationFile != null)
            {
                _model.CurrentCaseInfo.SRFileUrl = reconciliationFile.Url;
            }
        }

        /// <summary>
        /// Copies the form into an update DTO keyed by the model's case and participant, and
        /// validates it against the case's run status.
        /// </summary>
        private async Task HandleCaseAuthorize(CaseViewModel.AuthForm authModel)
        {
            var updateDto = new CaseUpdateDto
            {
                SettlementCase = _model.SettlementCase,
                ParticipantId = _model.ParticipantId,
                CheckAuthorised = authModel.CheckAuthorised,
                AuthorisedUserName = authModel.AuthorisedUserName,
                AuthorisedDate = authModel.AuthorisedDate,
                AuthorisedNote = authModel.AuthorisedNote
            };

            var validationResult = await new CaseUpdateDtoValidator(_model.RunStatusCode).ValidateAsync(updateDto);
            // An invalid form returns without calling the service and without setting
            // _errorMessage.
            if (validationResult.IsValid)
            {
                await UpdateSettlementCase(updateDto);
            }
        }

        /// <summary>
        /// The service returns the updated case, which goes back through LoadCaseModel so every
        /// section shows it. The message is cleared only after both calls succeed.
        /// </summary>
        private async Task UpdateSettlementCase(CaseUpdateDto updateDto)
        {
            try
            {
                var model = await SettlementService!.UpdateCaseAsync(updateDto);
                await LoadCaseModel(model);
                _errorMessage = string.Empty;
            } catch (Exception)
            {
                // Either the update or the reload may have thrown, and the message does not say
                // which.
                _errorMessage = "Error updating Case data. Please try again later.";
            }
        }
    }
