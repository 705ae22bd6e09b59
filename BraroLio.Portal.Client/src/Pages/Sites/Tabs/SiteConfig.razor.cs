/*
 * Shows a site's standing data as five read-only tables (roles, masters, meters, meter registers
 * and data streams), each with a button that exports that table as a CSV file. The row fields are
 * filled once in OnInitialized from the SiteConfigData parameter. The render tree reads them
 * through lambdas, so the table and its Download button both see whatever the field holds when
 * they run. DownloadGridDataAsync writes the heading list and then each row into an in-memory CSV
 * with CsvHelper, decodes it to UTF-8 text and passes it to the download service under a name
 * built from the table title, Nmi and the current UTC date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MudBlazor;
using BraroLio.Portal.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using Microsoft.JSInterop;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Portal.Model.Models;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Controls.GeneralControls;
using Blazored.SessionStorage;
using BlazorDownloadFile;
using CsvHelper;

namespace BraroLio.Portal.Client.Pages.Sites.Tabs
{
    /// <summary>
    /// Only authenticated users can reach this component. The finer resource check is done by
    /// AlsalioSecurePage below.
    /// </summary>
    [Authorize]
    public class SiteConfig : MenuPageComponentBase
    {
        /// <summary>
        /// Source of all five row collections. It may be null, or any of its collections may be
        /// null: the null-conditional chain in BuildStandingData then leaves the matching row field
        /// null instead of throwing.
        /// </summary>
        [Parameter]
        public SiteConfigData SiteConfigData { get; set; }

        /// <summary>
        /// Used only to build the download file name; a null value leaves an empty segment between
        /// the two hyphens.
        /// </summary>
        [Parameter]
        public string Nmi { get; set; }

        /// <summary>
        /// Each inner sequence is one row of string values, matched to the heading list by position
        /// alone. The fields stay null until OnInitialized runs, and stay null if their source
        /// collection is missing.
        /// </summary>
        private IEnumerable<IEnumerable<string>> _rowRoles;
        private IEnumerable<IEnumerable<string>> _rowMasters;
        private IEnumerable<IEnumerable<string>> _rowMeters;
        private IEnumerable<IEnumerable<string>> _rowMeterRegisters;
        private IEnumerable<IEnumerable<string>> _rowDataStreams;
        
        /// <summary>
        /// Each heading list serves both as the table's column headings and as the CSV header
        /// record. Its order must match the value order in the rows, and nothing checks that a row
        /// has as many values as there are headings.
        /// </summary>
        List<string> _headingRoles = new()
        {
            "NMI",
            "From Date",
            "To Date",
            "Role",
            "Party"
        };

        List<string> _headingMasters = new()
        {
            "Nmi",
            "Active",
            "From Date",
            "To Date",
            "Jurisdiction Code",
            "Nmi Classification Code",
            "Transmission Node Identifier",
            "Distribution Loss Factor Code",
            "Parent Embedded Network Identifier",
            "Child Embedded Network Identifier",
            "Address Line",
            "Address Line2",
            "Address Line3",
            "Flat/Unit Type",
            "Flat/Unit Number",
            "Floor/Level Type",
            "Floor/Level Number",
            "Building/Property Name",
            "Building/Property Name2",
            "Location Descriptor",
            "House Number",
            "House Number2",
            "House Number Suffix",
            "House Number Suffix2",
            "Lot Number",
            "Street Name",
            "Street Name2",
            "Street Type",
            "Street Type2",
            "Street Suffix",
            "Street Suffix2",
            "Suburb/Place/Locality",
            "State/Territory",
            "PostCode",
            "Delivery Point Identifier",
            "Aggregate",
            "Status",
            "Distance From Substation",
            "Voltage Type",
            "Pole Number",
            "Access Details",
            "Feeder Class",
            "Customer Classification Code",
            "Customer Threshold Code",
            "Sequence Number",
            "Creation Date",
            "Maintenance Date",
            "Shared Isolation Point Flag",
            "Meter Malfunction Exemption Number",
            "Meter Malfunction Exemption Expiry Date",
            "Connection Configuration",
            "GNAFPID",
            "Section Number",
            "DP Number",
            "House Number To",
            "House Number To2",
            "House Number To Suffix",
            "House Number To Suffix2"
        };

        List<string> _headingMeters = new()
        {
            "Nmi",
            "Active",
            "From Date",
            "To Date",
            "Serial Number",
            "Next Scheduled Read Date",
            "Location",
            "Hazard",
            "Installation Type Code",
            "Route",
            "Use",
            "Point",
            "Manufacturer",
            "Model",
            "Transformer Location",
            "Transformer Type",
            "Transformer Ratio",
            "Constant",
            "Last Test Date",
            "Next Test Date",
            "Test Result Accuracy",
            "Test Result Notes",
            "Test Performed By",
            "Measurement Type",
            "Read Type Code",
            "Remote Phone Number",
            "Communications Equipment Type",
            "Communications Protocol",
            "Data Conversion",
            "Data Validations",
            "Status",
            "Program",
            "Additional Site Information",
            "Estimation Instructions",
            "Asset Management Plan",
            "Calibration Tables",
            "User Access Rights",
            "Password",
            "Test Calibration Program",
            "KeyCode",
            "Customer Funded Meter",
            "Sequence Number",
            "Creation Date",
            "Maintenance Date",
            "Current Transformer Location",
            "Current Transformer Type",
            "Current Transformer Ratio Available",
            "Current Transformer Ratio Connected",
            "Current Transformer Accuracy Class",
            "Current Transformer Test",
            "Current Transformer Test Date",
            "GPS Coordinates Lat",
            "GPS Coordinates Long",
            "Voltage TransformerLocation",
            "Voltage Transformer Type",
            "Voltage Transformer Ratio",
            "Voltage Transformer Accuracy Class",
            "Voltage Transformer Test",
            "Voltage Transformer TestDate",
            "Test Result"
        };

        List<string> _headingMeterRegisters = new()
        {
            "Nmi",
            "Active",
            "From Date",
            "To Date",
            "Serial Number",
            "Register Id",
            "Network Tariff Code",
            "Network Additional Information",
            "Unit Of Measure",
            "Time Of Day",
            "Multiplier",
            "Dial Format",
            "Suffix",
            "Controlled Load",
            "Consumption Type",
            "Demand1",
            "Demand2",
            "Status",
            "Sequence Number",
            "Creation Date",
            "Maintenance Date"
        };

        List<string> _headingDataStreams = new()
        {
            "Nmi",
            "Active",
            "From Date",
            "To Date",
            "Suffix",
            "Profile Name",
            "Averaged Daily Load",
            "Data Stream Type",
            "Status",
            "Sequence Number",
            "Creation Date",
            "Maintenance Date"
        };

        /// <summary>
        /// Each nested RenderFragment lambda numbers its own frames from 0, so the sequence numbers
        /// repeat between nesting levels without clashing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The page content is wrapped in AlsalioSecurePage, which gets the current organisation
            // code, the "/org/site" resource and Read permission.
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", AlsalioPortalService.OrgCode);
            builder.AddComponentParameter(2, "Resource", "/org/site");
            builder.AddComponentParameter(3, "Permission", Permission.Read);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(pageContent =>
            {
                pageContent.OpenComponent<MudPaper>(0);
                pageContent.AddComponentParameter(1, "Elevation", 0);
                pageContent.AddComponentParameter(2, "Outlined", false);
                pageContent.AddComponentParameter(3, "MinHeight", "700px");
                pageContent.AddComponentParameter(4, "Style", "margin: 32px 0;");
                pageContent.AddAttribute(5, "ChildContent", (RenderFragment)(paperContent =>
                {
                    paperContent.OpenComponent<MudGrid>(0);
                    paperContent.AddAttribute(1, "ChildContent", (RenderFragment)(gridContent =>
                    {
                        // All five BuildTableSection calls emit the same sequence numbers. A
                        // region gives each call its own numbering scope, so the diffing treats
                        // the five sections as separate siblings.
                        gridContent.OpenRegion(0);
                        // Rows are passed as a Func rather than a value, so the table and the
                        // download each read the field at the moment they run.
                        BuildTableSection(gridContent, "width:100%", "Roles", "Standing Data Roles", _headingRoles, () => _rowRoles);
                        gridContent.CloseRegion();

                        gridContent.OpenRegion(1);
                        BuildTableSection(gridContent, "width:100%; margin-top:50px", "Masters", "Standing Data Masters", _headingMasters, () => _rowMasters);
                        gridContent.CloseRegion();

                        gridContent.OpenRegion(2);
                        BuildTableSection(gridContent, "width:100%; margin-top:50px", "Meters", "Standing Data Meters", _headingMeters, () => _rowMeters);
                        gridContent.CloseRegion();

                        gridContent.OpenRegion(3);
                        BuildTableSection(gridContent, "width:100%; margin-top:50px", "Meter_Registers", "Standing Data Meter Registers", _headingMeterRegisters, () => _rowMeterRegisters);
                        gridContent.CloseRegion();

                        gridContent.OpenRegion(4);
                        BuildTableSection(gridContent, "width:100%; margin-top:50px", "Data_Streams", "Standing Data Data Streams", _headingDataStreams, () => _rowDataStreams);
                        gridContent.CloseRegion();
                    }));
                    paperContent.CloseComponent();
                }));
                pageContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one grid item: a right-aligned Download button above an AlsalioSimpleTable. The
        /// same headings and rows feed both, so the exported file matches the table on screen.
        /// </summary>
        private void BuildTableSection(RenderTreeBuilder builder, string itemStyle, string downloadTitle, string tableTitle, List<string> headings, Func<IEnumerable<IEnumerable<string>>> rows)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "Style", itemStyle);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(itemContent =>
            {
                itemContent.OpenElement(0, "div");
                itemContent.AddAttribute(1, "style", "justify-content:end;display:flex;");
                itemContent.OpenComponent<MudButton>(2);
                itemContent.AddComponentParameter(3, "Variant", Variant.Filled);
                itemContent.AddComponentParameter(4, "Color", Color.Primary);
                itemContent.AddComponentParameter(5, "Style", "text-transform: none; width:120px; margin-left: 50px;");
                // rows() is evaluated at click time, not when the button is built. The returned
                // Task lets the EventCallback await the download before it re-renders the
                // component.
                itemContent.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => DownloadGridDataAsync(downloadTitle, headings, rows())));
                itemContent.AddAttribute(7, "ChildContent", (RenderFragment)(buttonContent =>
                {
                    buttonContent.AddContent(0, "Download");
                }));
                itemContent.CloseComponent();
                itemContent.CloseElement();

                itemContent.OpenComponent<AlsalioSimpleTable>(8);
                itemContent.AddComponentParameter(9, "Title", tableTitle);
                itemContent.AddComponentParameter(10, "Headings", headings);
                // Evaluated on every render; passes null to the table when the section has no
                // data.
                itemContent.AddComponentParameter(11, "Rows", rows());
                itemContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // OnInitialized runs once per component instance, before the first render, so the row
            // fields are set by the first BuildRenderTree. They are not rebuilt when parameters
            // change later.
            BuildStandingData();
        }
        
        private void BuildStandingData()
        {
            // ToList copies the outer sequence into a list, so each table and export enumerates
            // the copy rather than the parameter's sequence.
            _rowRoles = SiteConfigData?.Roles?.ToList();
            _rowMasters = SiteConfigData?.Masters?.ToList();
            _rowMeters = SiteConfigData?.Meters?.ToList();
            _rowMeterRegisters = SiteConfigData?.MeterRegisters?.ToList();
            _rowDataStreams = SiteConfigData?.DataStreams?.ToList();
        }

        private void HandleDownloadEvent(string tableType)
        {
            
        }

        /// <summary>
        /// Builds the CSV fully in memory and then hands it to the browser as a single text
        /// download; nothing is written to disk.
        /// </summary>
        private async Task  DownloadGridDataAsync(string title, List<string> headingList, IEnumerable<IEnumerable<string>> rowData)
        {
            // A null heading list or a null section makes the button do nothing. An empty section
            // still produces a file that holds only the header record.
            if (headingList == null || rowData == null)
            {
                return;
            }

            // The await using declarations are disposed in reverse order (csvWriter, writer, then
            // stream) at the end of the method. That is after the download call, so the stream is
            // still readable when it is used.
            await using MemoryStream stream = new MemoryStream();
            await using StreamWriter writer = new StreamWriter(stream);
            // InvariantCulture fixes the comma delimiter and culture-neutral formatting whatever
            // the browser's locale.
            await using CsvWriter csvWriter = new CsvWriter(writer, System.Globalization.CultureInfo.InvariantCulture);
            
            // Registers dd/MM/yyyy as the format for DateTime and nullable DateTime values written
            // through this CsvWriter.
            var options = new CsvHelper.TypeConversion.TypeConverterOptions
            {
                Formats = new string[] { "dd/MM/yyyy" }
            };
            csvWriter.Context.TypeConverterOptionsCache.AddOptions<DateTime>(options);
            csvWriter.Context.TypeConverterOptionsCache.AddOptions<DateTime?>(options);

            // Each inner sequence is copied into a List so that List.ForEach can be used. rowData
            // is enumerated once, here.
            List<List<string>> dataList = rowData.Select(x => x.ToList()).ToList();
            
            // The header record comes first; NextRecordAsync ends the line.
            headingList.ForEach(h => { csvWriter.WriteField(h); });
            await csvWriter.NextRecordAsync();
            
            // Values are written one field at a time, and CsvHelper quotes any value that contains
            // a comma, quote or line break. A short row produces a shorter record, with no padding
            // to the heading count.
            dataList.ForEach((rows) =>
            {
                rows.ForEach(value => { csvWriter.WriteField(value); });
                csvWriter.NextRecord();
            });
            
            // Pushes the buffered CSV output through to the MemoryStream. Without this step the
            // bytes read below could miss the trailing records.
            await csvWriter.FlushAsync();

            stream.Position = 0;

            // The title is lower-cased and no extension is added here. For example, title
            // "Meter_Registers" and Nmi "X" give "meter_registers-X-" followed by the eight-digit
            // UTC date.
            string fileName = $"{title?.ToLower()}-{Nmi}-{DateTime.UtcNow:yyyyMMdd}";
            // ToArray copies the whole buffer regardless of Position. StreamWriter's default UTF-8
            // encoding writes no byte-order mark, so the decoded text starts with the first
            // heading.
            string fileString = Encoding.UTF8.GetString(stream.ToArray());
            // The text is re-encoded as UTF-8 and offered to the browser with the text/csv content
            // type.
            await BlazorDownloadFileService.DownloadFileFromText(fileName, fileString, Encoding.UTF8, "text/csv");
        }
    }
}
