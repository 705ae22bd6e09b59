/*
 * Blazor dialog form that attaches documents to one account. UploadFiles filters the picked files
 * by extension and size into _files. SaveAsync first checks the resolved org service, the form
 * binding, the file count and form validity. It then reads each kept file into bytes, sends them
 * with model to the account's Documents API, and closes the dialog with a success flag when the
 * returned Id is positive. OnInitializedAsync must resolve the cascaded OrgService before saving,
 * and IsBusyFor keeps IsBusy true while the upload runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using System.Globalization;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.Accounts.Documents
{
    public partial class AccountDocumentForm
    {
        /// <summary>
        /// 26214400 is 25 × 1024 × 1024 bytes, matching the 25MB message; it is both the selection
        /// limit and the cap passed to OpenReadStream.
        /// </summary>
        private const int MAX_FILE_SIZE = 26214400;

        private AccountDocumentCreateDto model = new AccountDocumentCreateDto();

        private static readonly string[] _acceptFileTypes = new[] { ".pdf", ".xlsx", ".csv" };

        private List<IBrowserFile> _files = new List<IBrowserFile>();

        private OrgService _orgService;

        /// <summary>
        /// A counter rather than a flag, updated through Interlocked, so overlapping IsBusyFor
        /// calls keep IsBusy true until the last one ends.
        /// </summary>
        private long _isBusy = 0;

        private MudForm _formRef;

        private MudNumericField<decimal?> paymentAmountRef;

        /// <summary>
        /// Maps every AccountDocumentType value to its description text, built once per component
        /// instance.
        /// </summary>
        private Dictionary<AccountDocumentType, string> _documentTypes =
            Enum.GetValues<AccountDocumentType>()
            .ToDictionary(x => x, x => x.GetDescription());

        [CascadingParameter]
        public required MudDialogInstance Dialog { get; set; }

        [CascadingParameter]
        public Task<OrgService> OrgService { get; set; }

        [Parameter]
        public required string AccountNumber { get; set; }

        [Inject]
        public required ISnackbar Snackbar { get; set; }

        public bool IsBusy => Interlocked.Read(ref _isBusy) > 0;

        /// <summary>
        /// GetCultureInfo returns a cached read-only culture, so evaluating this property on each
        /// access stays cheap.
        /// </summary>
        private static CultureInfo _cultureInfo => CultureInfo.GetCultureInfo("en-AU");

        protected override async Task OnInitializedAsync()
        {
            // Resolves the cascaded task only once; if no OrgService cascades, _orgService stays
            // null and SaveAsync throws.
            if (OrgService is not null && _orgService is null)
            {
                _orgService = await OrgService;
            }
        }

        private static bool IsFileValid(string fileName)
        {
            var extension = Path.GetExtension(fileName);

            // The extension includes the dot and the match is case-sensitive, so "report.pdf"
            // passes but "report.PDF" is rejected.
            return _acceptFileTypes.Contains(extension);
        }

        private void UploadFiles(IReadOnlyList<IBrowserFile> browserFiles)
        {
            // For the three accepted types this yields ".pdf, .xlsx", and the next step appends "
            // or .csv" to build the message text.
            var lastItem = string.Join(", ", _acceptFileTypes.Take(_acceptFileTypes.Length - 1));

            var OrAppend = " or ";

            // Append last item after or
            var allowedFileTypes = lastItem + OrAppend + _acceptFileTypes[_acceptFileTypes.Length - 1];

            // Each selection replaces earlier ones; every rejected file gets its own snackbar and
            // is skipped.
            _files.Clear();

            foreach (var file in browserFiles)
            {
                // validate file extensions
                if (!IsFileValid(file.Name))
                {
                    Snackbar.Add($"File format should be either {allowedFileTypes}.", Severity.Error);
                    continue;
                }

                // Validate file size
                if (file.Size > MAX_FILE_SIZE)
                {
                    Snackbar.Add("File size shouldn't exceed 25MB.", Severity.Error);
                    continue;
                }

                _files.Add(file);
            }
        }

        protected async Task IsBusyFor(Func<Task> unitOfWork)
        {
            Interlocked.Increment(ref _isBusy);

            try
            {
                await unitOfWork.Invoke();
            }
            finally
            {
                // The finally block keeps the counter balanced even when the work throws.
                Interlocked.Decrement(ref _isBusy);
            }
        }

        private async Task SaveAsync()
        {
            if (_orgService is null)
            {
                throw new AlsalioUIException("OrgService is not binded!");
            }

            if (_formRef is null)
            {
                throw new AlsalioUIException("Form is not binded!");
            }

            // Missing files are reported before form validation, so an empty file list shows only
            // this message.
            if (_files.Count == 0)
            {
                Snackbar.Add("Files are required for document", Severity.Error);
                return;
            }

            if (_formRef.IsValid == false || _formRef.Errors.Length != 0)
            {
                Snackbar.Add("Please verify the form and try again!", Severity.Error);
                return;
            }

            await IsBusyFor(async () =>
            {
                List<FormFile> files = new List<FormFile>();
                foreach (var f in _files)
                {
                    // Each file stream is read fully into memory, capped at MAX_FILE_SIZE, in
                    // selection order.
                    files.Add(new FormFile()
                    {
                        Bytes = await f.OpenReadStream(MAX_FILE_SIZE).ToByteArrayAsync(),
                        FileName = f.Name,
                        SizeBytes = f.Size,
                        ContentType = f.ContentType
                    });
                }
                var res = await _orgService.Api.Account[AccountNumber].Documents.CreateAsync(model, files.ToArray());

                // A null response makes this comparison false, so it falls through to the error
                // branch.
                if (res?.Id > 0)
                {
                    Snackbar.Add("Document added successfully", Severity.Success);
                    Dialog.Close<AccountDocumentFormCloseEventArgs>(new AccountDocumentFormCloseEventArgs(true));
                }
                else
                {
                    Snackbar.Add("Something went wrong, couldn't add document", Severity.Error);
                }
            });
        }
    }
}
