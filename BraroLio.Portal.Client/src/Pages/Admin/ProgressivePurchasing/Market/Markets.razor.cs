/*
 * Runs the admin page for markets: a searchable, paged list on the left and an edit form for one
 * market on the right, built by hand as a render tree. On start it loads the first page of markets
 * from the portal API. It then picks the market named in the route, or the first one, and fetches
 * its full record into _current, which _displayMarket also points to. The form, holiday chips and
 * image upload all edit _displayMarket in place. SaveMarket sends it as a create when MarketId is
 * 0 and as an update otherwise, then clears the list and reruns OnInitializedAsync to reload from
 * the server. An uploaded icon only changes IconUrl locally until a save.
 */
using System.ComponentModel;
using System.Globalization;
using System.Net.Http.Headers;
using System.Security.Claims;
using BlazorDownloadFile;
using CsvHelper;
using CsvHelper.Configuration;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.IdentityModel.Tokens;
using MudBlazor;
using BraroLio.Common;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Constants;


namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Market
{
	/// <summary>
	/// Only users in the AlsalioAdmin role can open this page.
	/// </summary>
	[Authorize]
	[Authorize(Roles = "AlsalioAdmin")]
	[Route("/Orgs/Markets")]
	[Route("/Orgs/Markets/{MarketCode}")]
	public class Markets : Controls.AlsalioControlComponentBase
	{
		#nullable enable
		#pragma warning disable CS8603,CS8618
		#region Members

		[Inject]
		protected NavigationManager NavManager { get; set; }

		[Inject]
		private AlsalioPortalService PortalService { get; set; }

		/// <summary>
		/// OrgServiceProvider which hold OrgService instance
		/// </summary>
		[CascadingParameter]
		public Task<OrgService> OrgServiceProvider { get; set; }

		//page
		[Parameter]
		public string MarketCode {get;set;} = string.Empty;

		/// <summary>
		/// Bound to the left panel's search box; an empty or blank value shows every loaded market
		/// in _filteredMarkets.
		/// </summary>
		private string _searchText = string.Empty;

		/// <summary>
		/// The list item highlighted in the left panel; it may be a blank MarketModel when a route
		/// code isn't in the loaded list.
		/// </summary>
		private MarketModel _selected;
		/// <summary>
		/// Holds only the pages fetched so far; GetMarketList replaces it, OnLoadMoreMarkets
		/// appends to it, and validateName checks uniqueness against it alone.
		/// </summary>
		private List<MarketModel> _markets = new List<MarketModel>();
		/// <summary>
		/// Passed as Loading to both panels, so while true they render their loading state instead
		/// of content.
		/// </summary>
		public bool _loading = true;

		/// <summary>
		/// Set when GetDetail's API call throws and cleared at the start of each GetDetail; the
		/// message is also written to the console.
		/// </summary>
		private Exception _DetailLoadingException;
		/// <summary>
		/// True while the last fetched page is not the final page; drives the list's load-more
		/// link.
		/// </summary>
		private bool _showLoadMore;
		private int _totalPage;
		private int _currentPage;
		private OrgService _orgService;

		/// <summary>
		/// The last market record fetched by GetDetail; after a load, _displayMarket refers to this
		/// same object, so form edits change it too.
		/// </summary>
		private MarketDataDto _current = new MarketDataDto();
		/// <summary>
		/// The object the right panel renders and edits; OnAddNewMarket replaces it with a blank
		/// record so Save creates instead of updates.
		/// </summary>
		private MarketDataDto _displayMarket = new MarketDataDto();
		/// <summary>
		/// False while a detail fetch is in flight; the form is disabled and SaveMarket refuses to
		/// run until it is true again.
		/// </summary>
		private bool _dataReady = true;
		//Right Panel	
		private string _existingImageUrl = string.Empty;
		/// <summary>
		/// Captured by BuildFormPanel after the form first renders; SaveMarket and IsSaveDisabled
		/// call Validate on it.
		/// </summary>
		private MudForm _marketForm;
		private bool _processingUpdateFileRequest;
		/// <summary>
		/// Captured when BuildImageActions renders the exception control; OnUploadImage writes
		/// upload errors to it.
		/// </summary>
		private AlsalioException _saveFileExceptionControl;
		/// <summary>
		/// Shows the "hit save" alert in the image panel; set by a successful upload and cleared by
		/// ResetImage and SaveMarket.
		/// </summary>
		public bool _imageUrlUpdated;
		/// <summary>
		/// Code of the market as last loaded from the server. It stays unchanged while the user
		/// edits the code field, so it addresses the update call and excuses the market's own code
		/// in validateName.
		/// </summary>
		public string marketHeaderCode = string.Empty;
		public string marketHeaderDescription = string.Empty;

		#region snackbar
		[Inject]
		public ISnackbar SnackBar { get; set; }
		#endregion


		#endregion

		#region populate left panel
		/// <summary>
		/// Recomputed on every read, so each render filters the current list. A market matches when
		/// its code or description contains the search text, ignoring case; e.g. "nsw" matches a
		/// code "NSW1".
		/// </summary>
		private ICollection<MarketModel> _filteredMarkets =>
		  _markets.Where(i => string.IsNullOrWhiteSpace(_searchText) ||
			i.Source.MarketCode.Contains(_searchText, StringComparison.OrdinalIgnoreCase) ||
			i.Source.MarketDescription.Contains(_searchText, StringComparison.OrdinalIgnoreCase))
		  .ToList();

		protected override async Task OnInitializedAsync()
		{
			await base.OnInitializedAsync();
			// Without the cascaded provider nothing is loaded and _loading stays true, leaving
			// both panels in their loading state.
			if (OrgServiceProvider == null)
				return;
			_orgService = await OrgServiceProvider;

			Console.WriteLine("Market OnInitialize**");
			
			// Only loads while the list is empty, which is why SaveMarket clears _markets before
			// calling this method again to force a full reload.
			if (!_markets.Any()){
				_loading = true;
				_imageUrlUpdated = false;
				await GetMarketList();
				if (_markets.Any())
				{

					//display market of URL param if provided, else get first market

					if (!string.IsNullOrEmpty(MarketCode))
					{ //if we have a url param, try and load that market then get detail

						//try local list first
						_selected = _markets.FirstOrDefault(n => n.MarketCode == MarketCode) ?? new MarketModel();
						// The lookup falls back to a blank MarketModel rather than null, so an
						// unmatched route code leads to a model with no Source code, and the
						// detail fetch below is then skipped.
						if (_selected == null)
						{  //param exists but not found locally, fetch results until it exists

							await OnLoadMoreMarkets(); //load next set of markets
							_loading = true;
							//try to get again from local list
							_selected = _markets.FirstOrDefault(n => n.MarketCode == MarketCode) ?? new MarketModel();
							StateHasChanged(); //force a update
						}
					}
					else
					{
						// With no code in the route, the first market is chosen and the address is
						// updated to its code so the URL matches what is shown.
						_selected = _markets?.FirstOrDefault() ?? new MarketModel(); //defaults to the first market in the list
	                    Console.WriteLine(_selected);
						if(_selected != null)
							NavManager.NavigateTo("/Orgs/Markets/" + _selected.MarketCode, false, false);
					}

					// GetDetail runs only when the chosen item carries a code, so a blank fallback
					// model leaves the right panel empty.
					if (_selected != null && !string.IsNullOrEmpty(_selected.Source.MarketCode))
						await GetDetail(_selected.Source.MarketCode);
				}

				// Cleared only when the list was empty on entry; when the guard above is false,
				// _loading keeps its earlier value.
				_loading = false; //update all OnInit() DOMs


			}

		}




		/// <summary>
		/// Fetches one page of markets and replaces the whole list with it; an empty result also
		/// empties the list. The optional argument only overwrites _current and does not change
		/// _displayMarket.
		/// </summary>
		private async Task GetMarketList(MarketDataDto currentMarket = null)
		{
			if (currentMarket != null)
				_current = currentMarket;

			// No PageNum is set here, so which page comes back is up to the service; _currentPage
			// records whatever page number the response reports.
			var results = await  PortalService.Api.Core.Market.ListAsync( new MarketDataQueryDto{PageSize = Options.MaxPageSize});
			_totalPage = results.TotalPages;
			_currentPage = results.PageNum;

			// Load more stays available until the reported page is the last; e.g. TotalPages 3 and
			// PageNum 1 shows the link, PageNum 3 hides it.
			_showLoadMore = !(_totalPage == _currentPage);

			//clear the list new items with come down
			if (results.Items.Any())
			{
				_markets.Clear();

				foreach (var e in results.Items)
					_markets.Add(new MarketModel { Source = e });
			}
			else
				_markets.Clear();

		}

		/// <summary>
		/// Called by the list with the clicked item. Values that aren't MarketModel are ignored.
		/// </summary>
		private async Task OnSelectedChanged(object value)
		{
			if (!(value is MarketModel))
				return;

			var item = (MarketModel)value;
			_selected = item;
			// Pushes a history entry without reloading the page. GetDetail is called directly
			// because OnInitializedAsync only fetches detail while the list is empty.
			NavManager.NavigateTo("/Orgs/Markets/" + _selected.MarketCode, false, false);
			await GetDetail(_selected.MarketCode, true);
			StateHasChanged();
		}


		/// <summary>
		///  Get the details of given market from MarketCode property OR from internal selected list item
		/// </summary>
		/// <param name="MarketCode"></param>
		public string _initialMarketCode = string.Empty;
		/// <summary>
		/// Fetches the full record for a code and points _current, _displayMarket and the header
		/// fields at it. Because the empty-code case returns above, the fetch branch runs on every
		/// call that gets past that check; fetchData does not change that.
		/// </summary>
		private async Task GetDetail(string MarketCode, bool fetchData=false)
		{
			_DetailLoadingException = null;
			// Set before the early return, so a call with an empty code or no service leaves the
			// form disabled until a later load succeeds.
			_dataReady = false;

			if (string.IsNullOrEmpty(MarketCode) || PortalService == null)
				return;

			try
			{
				if(!string.IsNullOrEmpty(MarketCode) | fetchData)
				{ 
					MarketDataDto market = await PortalService.Api.Core.Market[MarketCode].DataAsync();
					// Copies the fetched fields into a new object; Products and Calendar are
					// assigned by reference, so chip edits change those same collections.
					_current = new MarketDataDto
					{
						MarketCode = market.MarketCode,
						MarketDepthSupport = market.MarketDepthSupport,
						MarketDescription = market.MarketDescription,
						Products = market.Products,
						Calendar = market.Calendar,
						ExtendedDailyPriceSupport = market.ExtendedDailyPriceSupport,
						ConnectorType = market.ConnectorType,
						IconUrl = market.IconUrl,
						MarketId = market.MarketId,
						TimeZoneRegion = market.TimeZoneRegion
					};

					marketHeaderCode = _current.MarketCode;
					marketHeaderDescription = _current.MarketDescription;
					_initialMarketCode = _current.MarketCode;
					// From here the form and _current share one object, so edits made before a
					// save are also visible through _current.
					_displayMarket = _current;

					// Kept as the icon ResetImage restores after an upload that has not been
					// saved.
					_existingImageUrl = market.IconUrl;
					_selectedTimeZone = _current.TimeZoneRegion;
					
				}
				StateHasChanged(); //show last method of getting values as detail

				_dataReady = true;
			}
			catch (Exception ex)
			{
				// On failure the form is re-enabled but keeps whatever record it showed before;
				// only the exception is recorded.
				_DetailLoadingException = ex;
				_dataReady = true;
				Console.WriteLine(_DetailLoadingException.Message);
			}
		}
		#endregion

		#region load more | get data from api
		/// <summary>
		/// Asks for the page after _currentPage and appends it to the list. An empty page,
		/// including one GetMarketsListFromApi rejects, just clears _loading and leaves the list
		/// unchanged.
		/// </summary>
		private async Task OnLoadMoreMarkets()
		{
			_loading = true;
			var query = new MarketDataQueryDto
			{
				PageNum = _currentPage + 1,
				PageSize = Options.MaxPageSize
			};

			var nextPage = await GetMarketsListFromApi(query);
			if (nextPage.Count == 0)
			{
				_loading = false;
				StateHasChanged(); //show last method of getting values as detail
				return;
			}

			//cast into the UI control cast
			var NextPageConverted = new List<MarketModel>();
			foreach (var m in nextPage)
				NextPageConverted.Add(new MarketModel() { Source = m });

			//join them and set the list
			_markets = _markets.Concat(NextPageConverted).ToList();

			_loading = false;
			StateHasChanged(); //show last method of getting values as detail
		}

		/// <summary>
		/// Returns the items of the requested page and updates the paging state, or an empty list
		/// when there is no org service.
		/// </summary>
		private async Task<List<MarketDataItemDto>> GetMarketsListFromApi(MarketDataQueryDto marketQuery)
		{
			
			if (_orgService == null){
				return new List<MarketDataItemDto>();
			}


			var queryResult = await PortalService.Api.Core.Market.ListAsync(marketQuery);
			// A response for a different page than requested is dropped and load more is turned
			// off, so such a page is never appended to the list.
			if (queryResult.PageNum == marketQuery.PageNum)
			{
				_totalPage = queryResult.TotalPages;
				_currentPage = queryResult.PageNum;

				_showLoadMore = !(_totalPage == _currentPage);

				return queryResult.Items;
			}
			else{
				_showLoadMore = false;
				return new List<MarketDataItemDto>();
			}
			
		}
		#endregion

		#region Right panel

		/// <summary>
		/// Reads an image of at most 512000 bytes (500 KB), base64-encodes it and sends it to the
		/// API, which returns a URL. The URL only replaces _displayMarket.IconUrl; it is persisted
		/// when SaveMarket runs. Any failure, including an oversized file, is shown through the
		/// exception control.
		/// </summary>
		private async Task OnUploadImage(IBrowserFile browserFile)
		{
			// While true, BuildImageActions shows a spinner in place of the upload button; the
			// finally block clears it on every path, including the early returns.
			_processingUpdateFileRequest = true;
			// An error from an earlier upload is cleared before a new attempt. This needs the
			// AlsalioException reference captured when the image actions were rendered.
			_saveFileExceptionControl.Exception = null;
			try
			{

				if (browserFile == null)
					return;

				if (_orgService == null){
					return;
				}

				// Checked before reading so an oversized file never reaches the buffer; the same
				// limit is passed to OpenReadStream, whose default maximum is smaller than this.
				if (browserFile.Size > 512000)
				{
					throw new Exception("File too large");
				}

				// The buffer is sized to the reported file size, and ReadExactlyAsync fills all of
				// it or throws if the stream ends early.
				var buffer = new byte[browserFile.Size];
				await browserFile.OpenReadStream(512000).ReadExactlyAsync(buffer);

				//convert the uploaded file into a string to be parsed and passed to the API
				var base64String = Convert.ToBase64String(buffer);
				if (base64String == null)
				{
					throw new Exception("File could not be converted");
				}

				// Send the file to API to create and return the URL
				var imageURL = await _orgService.Api.Me.CreateAvatar(base64String);

				if (!string.IsNullOrWhiteSpace(imageURL))
				{
					_displayMarket.IconUrl = imageURL;

					_imageUrlUpdated = true;
				}
				else
				{
					throw new Exception("Could not Upload Image - try again ");
				}

			}
			catch (Exception e)
			{
				_saveFileExceptionControl.Exception = e;
			}
			finally
			{
				_processingUpdateFileRequest = false;
			}
		}

		/// <summary>
		/// Returns false (enabled) only when the signed-in user's picture claim is non-empty and
		/// differs from _current.IconUrl; e.g. an empty claim always disables Reset.
		/// </summary>
		private bool ResetButtonDisabled()
		{
			//disable if the URL is empty or matches the existing url
			var imgURL = _orgService?.ClaimsPrincipal?.Picture() ?? string.Empty;  
			if (imgURL != string.Empty) //if there is a img URL AND it differs from the existing one
			{
				if (imgURL != _current.IconUrl)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Puts back the icon recorded at the last load, save or new-market reset, and hides the
		/// unsaved-image alert.
		/// </summary>
		private void ResetImage()
		{
			_displayMarket.IconUrl = _existingImageUrl;
			_imageUrlUpdated = false;
		}


		#nullable enable
		/// <summary>
		/// Returns a bool to AlsalioProcessButton: false when detail is still loading, there is no
		/// org service, the form is invalid, or the API call throws; true otherwise, including when
		/// the server returns a record without an id.
		/// </summary>
		private async Task<bool> SaveMarket()
		{
			if (!_dataReady)
				return false;

			if (_orgService == null)
				return false;

			await _marketForm.Validate();

			if (!_marketForm.IsValid)
				return false;

			// Update the what we consider the 'original'
			_existingImageUrl = _displayMarket.IconUrl;
			//all done - reset bool flag to hide the alert box
			_imageUrlUpdated = false;
			var result = new MarketDataDto();
			try
			{
				// A zero MarketId marks a record created with OnAddNewMarket, so it is created
				// rather than updated.
				if (_displayMarket.MarketId == 0)
				{
					var newMarket = new MarketDataCreateDto
					{
						MarketCode = _displayMarket.MarketCode,
						MarketDescription = _displayMarket.MarketDescription,
						ExtendedDailyPriceSupport = _displayMarket.ExtendedDailyPriceSupport,
						MarketDepthSupport = _displayMarket.MarketDepthSupport,
						CalendarDays = _displayMarket.Calendar.CalendarDays.Select(x=>x.CalendarDate).ToList(),
						ProductCodes = _displayMarket.Products.Select(x=>x.ProductCode).ToList(),
						ConnectorType = _displayMarket.ConnectorType,
						IconUrl = _displayMarket.IconUrl == this.NoImage?  null : _displayMarket.IconUrl, 
						TimeZoneRegion = _selectedTimeZone
					};

					result = await PortalService.Api.Core.Market.CreateAsync(newMarket);	

				}
				else
				{
					var update = new MarketDataUpdateDto
					{
						MarketId = _displayMarket.MarketId,
						MarketCode = _displayMarket.MarketCode,
						MarketDescription = _displayMarket.MarketDescription,
						ExtendedDailyPriceSupport = _displayMarket.ExtendedDailyPriceSupport,
						MarketDepthSupport = _displayMarket.MarketDepthSupport,
						CalendarDays = _displayMarket.Calendar.CalendarDays.Select(x=>x.CalendarDate).ToList(),
						ProductCodes = _displayMarket.Products.Select(x=>x.ProductCode).ToList(),
						ConnectorType = _displayMarket.ConnectorType,
						IconUrl = _displayMarket.IconUrl == this.NoImage?  null: _displayMarket.IconUrl,
						TimeZoneRegion = _selectedTimeZone
					};

					// Addressed by the code as last loaded, not the edited one, so a rename sends
					// the old code in the route and the new code in the body.
					result = await PortalService.Api.Core.Market[marketHeaderCode].UpdateAsync(update);
				}

				//refresh form with new ID and update list
				if (result.MarketId > 0)
				{
					_loading = true;
					NavManager.NavigateTo("/Orgs/Markets/" + _displayMarket.MarketCode, false, false);
					_markets.Clear();
					await OnInitializedAsync();
					_loading = false;
					SnackBar.ShowSnackBar("Market Saved Successfully", Severity.Success, "mud-snackbar-location-top-center");

				}
				else
				{
					SnackBar.ShowSnackBar("Error Saving Market", Severity.Error, "mud-snackbar-location-top-center");
				}

				StateHasChanged();
			}
			catch (Exception er)
			{
				_loading=false;
				Console.WriteLine(er.Message);
				SnackBar.ShowSnackBar("Error Saving Market", Severity.Error, "mud-snackbar-location-top-center");
				return false;
			}

			return true;
		}


		/// <summary>
		/// Discards unsaved edits by refetching the last loaded market; with no loaded code it does
		/// nothing.
		/// </summary>
		private async Task CancelMarket()
		{
			if(!string.IsNullOrEmpty(_initialMarketCode))
				await GetDetail(_initialMarketCode, true);
		}

		/// <summary>
		/// Called while the buttons render, so validation runs on every render and the Save button
		/// follows field validity. Returns true (disabled) unless editing is allowed and the form
		/// is valid.
		/// </summary>
		private bool IsSaveDisabled()
		{
			//check for validation - use the form, check flag and set to disable if invalid
			_marketForm.Validate().GetAwaiter().GetResult();
			
			//rather return the inverse, disabled when false instead of awaiting bool
			return !(_canEditMarket == true && _marketForm.IsValid);
		}

		#pragma warning disable CS8600
		/// <summary>
		/// Validation callback for the code field; a null return means valid. Rules are non-blank,
		/// at most 50 characters, no leading or trailing spaces, and unique among loaded markets
		/// ignoring case. The market's own loaded code is excused, so editing "ABC" and typing
		/// "abc" passes, while typing a code another loaded market uses fails.
		/// </summary>
		private string validateName(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
				return "Market Code is required!";

			if (value.Length > 50)
				return "Market Code is too long!";

			if (value != value.Trim())
				return "Market Code cannot start or end with spaces!";

			if (_markets.Any(x => x.MarketCode.Equals(value, StringComparison.OrdinalIgnoreCase)))
			{
				if (marketHeaderCode?.ToLower() != value?.ToLower())
				{
					Console.WriteLine("validateName "+ value + " already exists  " );
					return "Name already exists!";
				}					
			}

			return null;
		}
		#pragma warning restore CS8600


		#endregion

		/// <summary>
		/// Date chip add and remove methods
		/// </summary>
		private const string CommonDateFormat = "yyyy-MM-dd";

		#region Calendar event manipulation
		/// <summary>
		/// Bound to the Add Date field; AddNewDate clears it after a successful add so the field
		/// empties.
		/// </summary>
		DateTime? _newDate;

		/// <summary>
		/// Add a new Calendar day to display object
		/// </summary>
		/// <param name="date"></param>
		private void AddNewDate(DateTime? date)
		{
			// Adds a day only when a date was picked, the day list exists, that exact date isn't
			// already listed, and it is after today; picking today or a duplicate date is ignored.
			if (date != null)
			{
				if (_displayMarket.Calendar.CalendarDays != null && 
				!_displayMarket.Calendar.CalendarDays.Any(d=> d.CalendarDate == date.Value) &&
				date.Value > DateTime.Today)
				{
					var newCalendarDay = new CalendarDay();
					newCalendarDay.CalendarId = _displayMarket.CalendarId;
					newCalendarDay.CalendarDate = date.Value;
					// Each day added here is tagged with the market code as it reads at the time
					// of adding.
					newCalendarDay.Tag = "Market-"+_displayMarket.MarketCode;
					
					_displayMarket.Calendar.CalendarDays.Add(newCalendarDay);
					_newDate = null;
				}
			}
		}

		/// <summary>
		/// Remove a calendar event from chip list based on the date given (if that date is in the Calendar object)
		/// </summary>
		/// <param name="date"></param>
		private void RemoveDate(DateTime? date)
		{
			// Removes the first day whose date equals the given one; a date not in the list is
			// ignored.
			if (date != null)
			{
				var d = date.Value;
				if (_displayMarket.Calendar.CalendarDays != null && _displayMarket.Calendar.CalendarDays.Any(x => x.CalendarDate == d))
				{
					var existingEvent = _displayMarket.Calendar.CalendarDays.FirstOrDefault(x => x.CalendarDate == d);
					if (existingEvent != null)
					{
						_displayMarket.Calendar.CalendarDays.Remove(existingEvent);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Placeholder shown when a market has no icon; SaveMarket sends null instead of this path.
		/// </summary>
		private string NoImage = "img/no-image.png";
		//We could get this from current user permission
		private bool CanCreateNewMarket = true;
		private string NewMarketHeader = "New Market";

		#nullable disable

		/// <summary>
		/// Static, so its value is shared by every instance of this page. When false, the form is
		/// read-only, Save stays disabled and the image actions are not rendered.
		/// </summary>
		private static bool _canEditMarket = true;

		/// <summary>
		/// Resets the right panel to a blank record with MarketId 0 so Save creates a new market.
		/// _current, _initialMarketCode and the list selection are left as they were.
		/// </summary>
		private void OnAddNewMarket()
		{
			//simply clear the right panel so setup as new item
			marketHeaderCode = NewMarketHeader;
			_displayMarket = new MarketDataDto();

			_existingImageUrl = NoImage;
			_selectedTimeZone = TimeZoneRegions.Australia.ToString();
		}

		/// <summary>
		/// Wraps one list item for the left panel, exposing the fields the list control reads from
		/// Source.
		/// </summary>
		public class MarketModel
		{
			public List<MarketDataDto> MarketList {get;set;}
			public int Id => Source.MarketId;

			public string MarketCode => Source.MarketCode;

			public string PictureUrl => Source.IconUrl;

			public string Text => Source.MarketCode ?? "";

			public string Title => Source.MarketCode ?? "";

			/// <summary>
			/// Prefixes a non-empty description with "Description: " and otherwise returns an empty
			/// string.
			/// </summary>
			public string SubText {
				get {
					string sub = "";
					if(Source.MarketDescription.Length > 0)
						sub = "Description: " + Source.MarketDescription;

					return sub;
				}
			}

			public string Icon => "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>"; 

			/// <summary>
			/// First two letters of the code in upper case, or the whole code when shorter; e.g.
			/// "nsw1" gives "NS", "a" gives "A", and a null code gives an empty string.
			/// </summary>
			public string AvatarString =>
			  (string.IsNullOrEmpty(Source.MarketCode) || Source.MarketCode.Length < 2) ? Source.MarketCode?.ToUpper(CultureInfo.InvariantCulture) ?? string.Empty : Source.MarketCode[..2].ToUpper(CultureInfo.InvariantCulture);
			public MarketDataItemDto Source { get; set; } = new MarketDataItemDto();
			public MarketDataDto Detail { get; set; } = new MarketDataDto();
		}

		/// <summary>
		/// Maps each distinct enum value to its name. Distinct stops ToDictionary from throwing
		/// when two enum names share a value, and the select uses the names as its values.
		/// </summary>
		private readonly Dictionary<int, string> _timeZoneRegions = Enum.GetValues(typeof(TimeZoneRegions))
				.Cast<TimeZoneRegions>()
				.Distinct()
				.ToDictionary(tz => (int)tz, tz => tz.ToString());

    	/// <summary>
    	/// Name of the chosen time-zone region; set from the loaded record or to Australia for a
    	/// new market, and sent on save.
    	/// </summary>
    	private string _selectedTimeZone = string.Empty;

		#region Layout
		/// <summary>
		/// Each RenderFragment lambda writes to its own builder, so sequence numbers restart inside
		/// nested fragments; they must stay fixed per call site for Blazor's diffing to match
		/// frames.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<AlsalioContainer>(0);
			builder.AddAttribute(1, "Class", "pt-0");
			builder.AddAttribute(2, "ChildContent", (RenderFragment)(container =>
			{
				container.OpenComponent<AlsalioBreadCrumbAuto>(3);
				container.CloseComponent();
				container.OpenElement(4, "div");
				container.AddAttribute(5, "class", "mb-4");
				container.OpenComponent<AlsalioPageTitle>(6);
				container.AddAttribute(7, "Title", "Markets");
				container.AddAttribute(8, "SubTitle", "");
				container.CloseComponent();
				container.CloseElement();
				container.OpenComponent<MudPaper>(9);
				container.AddAttribute(10, "Class", "mt-6 px-6");
				container.AddAttribute(11, "Width", "100%");
				container.AddAttribute(12, "ChildContent", (RenderFragment)(paper =>
				{
					paper.OpenComponent<MudGrid>(13);
					paper.AddAttribute(14, "Spacing", 3);
					paper.AddAttribute(15, "ChildContent", (RenderFragment)(grid =>
					{
						grid.OpenComponent<MudItem>(16);
						grid.AddAttribute(17, "sm", 6);
						grid.AddAttribute(18, "lg", 4);
						grid.AddAttribute(19, "xl", 4);
						grid.AddAttribute(20, "Style", "flex: 1;");
						grid.AddAttribute(21, "ChildContent", (RenderFragment)BuildLeftPanel);
						grid.CloseComponent();
						grid.OpenComponent<MudItem>(22);
						grid.AddAttribute(23, "sm", 6);
						grid.AddAttribute(24, "lg", 9);
						grid.AddAttribute(25, "xl", 8);
						grid.AddAttribute(26, "Style", "flex: 1;");
						grid.AddAttribute(27, "ChildContent", (RenderFragment)BuildRightPanel);
						grid.CloseComponent();
					}));
					paper.CloseComponent();
				}));
				container.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// The list control gets a freshly filtered list on each render; search typing sets
		/// _searchText through the callback, and the re-render that follows applies the filter.
		/// </summary>
		private void BuildLeftPanel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<AlsalioLeftPanelListView>(0);
			builder.AddAttribute(1, "Loading", _loading);
			builder.AddAttribute(2, "ShowButton", CanCreateNewMarket);
			builder.AddAttribute(3, "ButtonTitle", NewMarketHeader);
			builder.AddAttribute(4, "OnButtonClick", EventCallback.Factory.Create(this, OnAddNewMarket));
			builder.AddAttribute(5, "SearchText", _searchText);
			builder.AddAttribute(6, "SearchTextChanged", EventCallback.Factory.Create<string>(this, value => { _searchText = value; }));
			builder.AddAttribute(7, "ListTemplate", (RenderFragment)(list =>
			{
				list.OpenComponent<AlsalioSimpleList<MarketModel>>(8);
				list.AddAttribute(9, "SelectedValue", _selected);
				list.AddAttribute(10, "SelectedValueChanged", EventCallback.Factory.Create<MarketModel>(this, OnSelectedChanged));
				list.AddAttribute(11, "ItemText", (Func<MarketModel, string>)(item => item.Text));
				list.AddAttribute(12, "ItemList", _filteredMarkets);
				list.AddAttribute(13, "Title", (Func<MarketModel, string>)(item => item.Title));
				list.AddAttribute(14, "SubText", (Func<MarketModel, string>)(item => item.SubText));
				list.AddAttribute(15, "ItemId", (Func<MarketModel, string>)(item => item.MarketCode.ToString()));
				list.AddAttribute(16, "LoadMoreLabel", "Can't find market?");
				list.AddAttribute(17, "EnableLoadMore", _showLoadMore);
				list.AddAttribute(18, "OnLoadMore", EventCallback.Factory.Create(this, OnLoadMoreMarkets));
				list.AddAttribute(19, "AvatarTemplate", (RenderFragment<MarketModel>)(item => avatar =>
				{
					avatar.OpenComponent<MudAvatar>(20);
					avatar.AddAttribute(21, "Color", Color.Primary);
					avatar.AddAttribute(22, "ChildContent", (RenderFragment)(content => BuildAvatarContent(content, item.PictureUrl, item.AvatarString)));
					avatar.CloseComponent();
				}));
				list.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// Shows the avatar text when there is no picture URL, and otherwise a 50-pixel image
		/// scaled down to fit.
		/// </summary>
		private static void BuildAvatarContent(RenderTreeBuilder builder, string pictureUrl, string avatarText)
		{
			if (string.IsNullOrWhiteSpace(pictureUrl))
			{
				builder.AddContent(0, avatarText);
				return;
			}

			builder.OpenComponent<MudImage>(1);
			builder.AddAttribute(2, "Src", pictureUrl);
			builder.AddAttribute(3, "ObjectFit", ObjectFit.ScaleDown);
			builder.AddAttribute(4, "Height", 50);
			builder.AddAttribute(5, "Width", 50);
			builder.CloseComponent();
		}

		private void BuildRightPanel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<AlsalioRightPanelDetailView>(0);
			builder.AddAttribute(1, "Loading", _loading);
			builder.AddAttribute(2, "Type", AlsalioRightPanelDetailView.DetailViewType.SingleView);
			builder.AddAttribute(3, "DetailTemplate", (RenderFragment)(detail =>
			{
				// Guard against a null record; the methods that set _displayMarket always assign
				// an object.
				if (_displayMarket == null)
					return;

				detail.OpenComponent<MudStack>(4);
				detail.AddAttribute(5, "Row", true);
				detail.AddAttribute(6, "AlignItems", AlignItems.Center);
				detail.AddAttribute(7, "Justify", Justify.FlexStart);
				detail.AddAttribute(8, "ChildContent", (RenderFragment)BuildDetailHeader);
				detail.CloseComponent();
				detail.OpenComponent<MudPaper>(9);
				detail.AddAttribute(10, "MaxWidth", "1200px");
				detail.AddAttribute(11, "Class", "px-6 mt-7");
				detail.AddAttribute(12, "MinHeight", "520px");
				detail.AddAttribute(13, "ChildContent", (RenderFragment)(paper =>
				{
					paper.OpenComponent<MudGrid>(14);
					paper.AddAttribute(15, "Spacing", 3);
					paper.AddAttribute(16, "ChildContent", (RenderFragment)(grid =>
					{
						grid.OpenComponent<MudItem>(17);
						grid.AddAttribute(18, "xs", 12);
						grid.AddAttribute(19, "sm", 12);
						grid.AddAttribute(20, "md", 7);
						grid.AddAttribute(21, "lg", 7);
						grid.AddAttribute(22, "xl", 8);
						grid.AddAttribute(23, "ChildContent", (RenderFragment)BuildFormPanel);
						grid.CloseComponent();
						grid.OpenComponent<MudItem>(24);
						grid.AddAttribute(25, "xs", 12);
						grid.AddAttribute(26, "sm", 12);
						grid.AddAttribute(27, "md", 5);
						grid.AddAttribute(28, "lg", 5);
						grid.AddAttribute(29, "xl", 5);
						grid.AddAttribute(30, "ChildContent", (RenderFragment)BuildImagePanel);
						grid.CloseComponent();
					}));
					paper.CloseComponent();
				}));
				detail.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// The avatar and description line appear only for a saved market (MarketId not 0); a new
		/// record shows the "New Market" title alone.
		/// </summary>
		private void BuildDetailHeader(RenderTreeBuilder builder)
		{
			if (_displayMarket.MarketId != 0)
			{
				builder.OpenComponent<MudAvatar>(0);
				builder.AddAttribute(1, "Size", Size.Medium);
				builder.AddAttribute(2, "Color", Color.Primary);
				builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => BuildAvatarContent(content, _displayMarket.IconUrl, _displayMarket.AvatarString)));
				builder.CloseComponent();
			}

			builder.OpenComponent<MudStack>(4);
			builder.AddAttribute(5, "Row", false);
			builder.AddAttribute(6, "AlignItems", AlignItems.Start);
			builder.AddAttribute(7, "Justify", Justify.Center);
			builder.AddAttribute(8, "Spacing", 0);
			builder.AddAttribute(9, "ChildContent", (RenderFragment)(titles =>
			{
				titles.OpenComponent<AlsalioPageTitle>(10);
				titles.AddAttribute(11, "ChangePageTitle", false);
				titles.AddAttribute(12, "Title", _displayMarket.MarketId == 0 ? NewMarketHeader : marketHeaderCode);
				titles.CloseComponent();
				if (_displayMarket.MarketId != 0)
				{
					titles.OpenComponent<Controls.AlsalioText>(13);
					titles.AddAttribute(14, "Typo", Typo.body2);
					titles.AddAttribute(15, "FontWeight", TextFontWeight.SemiBold);
					titles.AddAttribute(16, "ThemeColor", Theme?.PaletteLight.TextSecondary);
					titles.AddAttribute(17, "ChildContent", (RenderFragment)(text =>
						text.AddContent(18, string.Format("Description:{0}", _displayMarket.MarketId == 0 ? "N/A" : marketHeaderDescription))));
					titles.CloseComponent();
				}
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// The form's reference is captured into _marketForm, so SaveMarket and IsSaveDisabled can
		/// only validate after this has rendered once.
		/// </summary>
		private void BuildFormPanel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudPaper>(0);
			builder.AddAttribute(1, "Class", "");
			builder.AddAttribute(2, "Elevation", 0);
			builder.AddAttribute(3, "Outlined", false);
			builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
			{
				paper.OpenComponent<MudForm>(5);
				paper.AddAttribute(6, "Readonly", !_canEditMarket);
				paper.AddAttribute(7, "Disabled", !_dataReady);
				paper.AddAttribute(8, "Model", _displayMarket);
				paper.AddAttribute(9, "Class", "mt-7");
				paper.AddAttribute(10, "ChildContent", (RenderFragment)BuildMarketFields);
				paper.AddComponentReferenceCapture(11, form => _marketForm = (MudForm)form);
				paper.CloseComponent();
			}));
			builder.CloseComponent();
		}

		private void BuildMarketFields(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudTextField<string>>(0);
			builder.AddAttribute(1, "Label", "Market Name");
			builder.AddAttribute(2, "Variant", Variant.Outlined);
			builder.AddAttribute(3, "MaxLength", 50);
			builder.AddAttribute(4, "Margin", Margin.Dense);
			builder.AddAttribute(5, "Class", "my-6");
			builder.AddAttribute(6, "Required", true);
			builder.AddAttribute(7, "RequiredError", "Market Code is required!");
			// The 50-character limit here matches the length rule in validateName.
			builder.AddAttribute(8, "Validation", (Func<string, string>)validateName);
			builder.AddAttribute(9, "Value", _displayMarket.MarketCode);
			builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _displayMarket.MarketCode = value; }));
			builder.CloseComponent();

			builder.OpenComponent<MudTextField<string>>(11);
			builder.AddAttribute(12, "Label", "Description");
			builder.AddAttribute(13, "Variant", Variant.Outlined);
			builder.AddAttribute(14, "MaxLength", 250);
			builder.AddAttribute(15, "Margin", Margin.Dense);
			builder.AddAttribute(16, "Class", "my-6");
			builder.AddAttribute(17, "Required", true);
			builder.AddAttribute(18, "RequiredError", "Description is required!");
			builder.AddAttribute(19, "AutoGrow", true);
			builder.AddAttribute(20, "Value", _displayMarket.MarketDescription);
			builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _displayMarket.MarketDescription = value; }));
			builder.CloseComponent();

			builder.OpenComponent<MudSelect<string>>(22);
			builder.AddAttribute(23, "Label", "TimeZone");
			builder.AddAttribute(24, "ShrinkLabel", true);
			builder.AddAttribute(25, "Variant", Variant.Outlined);
			builder.AddAttribute(26, "Margin", Margin.Dense);
			builder.AddAttribute(27, "Required", true);
			builder.AddAttribute(28, "Value", _selectedTimeZone);
			builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _selectedTimeZone = value; }));
			builder.AddAttribute(30, "ChildContent", (RenderFragment)(options =>
			{
				foreach (var timeZone in _timeZoneRegions)
				{
					options.OpenComponent<MudSelectItem<string>>(31);
					options.AddAttribute(32, "Value", timeZone.Value);
					options.AddAttribute(33, "ChildContent", (RenderFragment)(text => text.AddContent(34, timeZone.Value)));
					options.CloseComponent();
				}
			}));
			builder.CloseComponent();

			builder.OpenComponent<MudCheckBox<bool>>(35);
			builder.AddAttribute(36, "Label", "Extended Daily Price Support ( Open/Close/High/Low/Volume)");
			builder.AddAttribute(39, "Value", _displayMarket.ExtendedDailyPriceSupport);
			builder.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { _displayMarket.ExtendedDailyPriceSupport = value; }));
			builder.CloseComponent();

			builder.OpenComponent<MudCheckBox<bool>>(41);
			builder.AddAttribute(42, "Label", "Market Depth Support (Bid/Offer/High/Low/Last/Volume/Settle)");
			builder.AddAttribute(45, "Value", _displayMarket.MarketDepthSupport);
			builder.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { _displayMarket.MarketDepthSupport = value; }));
			builder.CloseComponent();

			builder.OpenComponent<MudField>(47);
			builder.AddAttribute(48, "Variant", Variant.Outlined);
			builder.AddAttribute(49, "Label", "Holidays");
			builder.AddAttribute(50, "Margin", Margin.Dense);
			builder.AddAttribute(51, "Class", "my-6");
			builder.AddAttribute(52, "ChildContent", (RenderFragment)BuildHolidayChips);
			builder.CloseComponent();

			// Products are shown read-only in this form; they are sent back only as the product
			// codes already on the record.
			builder.OpenComponent<MudField>(53);
			builder.AddAttribute(54, "Disabled", true);
			builder.AddAttribute(55, "Variant", Variant.Outlined);
			builder.AddAttribute(56, "Label", "Products");
			builder.AddAttribute(57, "Margin", Margin.Dense);
			builder.AddAttribute(58, "Class", "mb-3");
			builder.AddAttribute(59, "ChildContent", (RenderFragment)BuildProductChips);
			builder.CloseComponent();

			builder.OpenComponent<MudStack>(60);
			builder.AddAttribute(61, "Row", true);
			builder.AddAttribute(62, "Class", "my-4");
			builder.AddAttribute(63, "ChildContent", (RenderFragment)BuildFormButtons);
			builder.CloseComponent();
		}

		private void BuildHolidayChips(RenderTreeBuilder builder)
		{
			// Only future days are shown as chips; past days stay in CalendarDays and are still
			// sent when the market is saved.
			foreach (var day in _displayMarket.Calendar.CalendarDays.Where(value => value.CalendarDate > DateTime.Today))
			{
				builder.OpenComponent<MudChip<DateTime?>>(0);
				builder.AddAttribute(2, "Color", Color.Primary);
				// Closing a chip removes that date from the displayed market's calendar.
				builder.AddAttribute(3, "OnClose", EventCallback.Factory.Create<MudChip<DateTime?>>(this, () => RemoveDate(day.CalendarDate)));
				builder.AddAttribute(4, "Value", day.CalendarDate);
				builder.AddAttribute(5, "Size", Size.Small);
				builder.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, day.CalendarDate.ToString(CommonDateFormat))));
				builder.CloseComponent();
			}

			builder.OpenComponent<MudTextField<DateTime?>>(8);
			builder.AddAttribute(9, "Format", CommonDateFormat);
			builder.AddAttribute(10, "Label", "Add Date");
			builder.AddAttribute(11, "InputType", InputType.Date);
			builder.AddAttribute(12, "Value", _newDate);
			builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, AddNewDate));
			builder.AddAttribute(14, "Style", "max-width:200px");
			builder.CloseComponent();
		}

		private void BuildProductChips(RenderTreeBuilder builder)
		{
			foreach (var product in _displayMarket.Products)
			{
				builder.OpenComponent<MudChip<Product>>(0);
				builder.AddAttribute(1, "Color", Color.Primary);
				builder.AddAttribute(2, "Value", product);
				builder.AddAttribute(3, "Size", Size.Small);
				// Each product chip links to that product's page and shows its availability range
				// in yyyy-MM-dd form.
				builder.AddAttribute(4, "Href", $"Orgs/Products/{product.ProductId}");
				builder.AddAttribute(5, "ChildContent", (RenderFragment)(text =>
				{
					text.AddContent(6, product.ProductName);
					text.AddContent(7, " [");
					text.AddContent(8, product.AvailableFrom.ToString(CommonDateFormat));
					text.AddContent(9, " - ");
					text.AddContent(10, product.AvailableTo.ToString(CommonDateFormat));
					text.AddContent(11, "]");
				}));
				builder.CloseComponent();
			}

			builder.OpenComponent<MudChip<string>>(12);
			builder.AddAttribute(13, "Disabled", true);
			builder.AddAttribute(14, "Color", Color.Info);
			builder.AddAttribute(15, "Size", Size.Small);
			builder.AddAttribute(16, "Href", "/admin/product-add");
			builder.AddAttribute(17, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
			builder.AddAttribute(19, "ChildContent", (RenderFragment)(text => text.AddContent(20, "Add")));
			builder.CloseComponent();
		}

		private void BuildFormButtons(RenderTreeBuilder builder)
		{
			// The button calls SaveMarket directly and reads its bool result; it is labelled Save
			// for a new record and Update for an existing one.
			builder.OpenComponent<AlsalioProcessButton>(0);
			builder.AddAttribute(1, "ExceptionDetail", false);
			builder.AddAttribute(2, "Text", _displayMarket.MarketId == 0 ? "Save" : "Update");
			builder.AddAttribute(3, "Color", Color.Primary);
			builder.AddAttribute(4, "OnClick", (Func<Task<bool>>)SaveMarket);
			builder.AddAttribute(5, "Disabled", IsSaveDisabled());
			builder.AddAttribute(6, "Success", "");
			builder.CloseComponent();

			// Cancel appears only for a saved market, since CancelMarket reloads the last loaded
			// market.
			if (_displayMarket.MarketId != 0)
			{
				builder.OpenComponent<MudButton>(7);
				builder.AddAttribute(8, "Color", Color.Secondary);
				builder.AddAttribute(9, "Variant", Variant.Filled);
				builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelMarket));
				builder.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
				{
					content.OpenComponent<MudText>(12);
					content.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, "Cancel")));
					content.CloseComponent();
				}));
				builder.CloseComponent();
			}
		}

		private void BuildImagePanel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudStack>(0);
			builder.AddAttribute(1, "Style", "align-items:center");
			builder.AddAttribute(2, "Row", true);
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
			{
				stack.OpenComponent<MudImage>(4);
				// An empty IconUrl shows the placeholder image in its place.
				stack.AddAttribute(5, "Src", string.IsNullOrEmpty(_displayMarket.IconUrl) ? NoImage : _displayMarket.IconUrl);
				stack.AddAttribute(6, "Width", 150);
				stack.AddAttribute(7, "Height", 150);
				stack.AddAttribute(8, "ObjectFit", ObjectFit.Cover);
				stack.CloseComponent();
				stack.OpenComponent<MudStack>(9);
				stack.AddAttribute(10, "Row", false);
				stack.AddAttribute(11, "ChildContent", (RenderFragment)BuildImageActions);
				stack.CloseComponent();
			}));
			builder.CloseComponent();

			// Stays visible from a successful upload until the market is saved or the image is
			// reset.
			if (_imageUrlUpdated)
			{
				builder.OpenComponent<MudAlert>(12);
				builder.AddAttribute(13, "Severity", Severity.Info);
				builder.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, "Image changed - Hit SAVE/Update to update")));
				builder.CloseComponent();
			}
		}

		private void BuildImageActions(RenderTreeBuilder builder)
		{
			// When editing is off nothing is rendered here, so the upload control and the
			// exception control are not rendered.
			if (!_canEditMarket)
				return;

			if (_processingUpdateFileRequest)
			{
				builder.OpenComponent<MudProgressCircular>(0);
				builder.AddAttribute(1, "Class", "ms-n1");
				builder.AddAttribute(2, "Size", Size.Small);
				builder.AddAttribute(3, "Indeterminate", true);
				builder.CloseComponent();
				builder.OpenComponent<MudText>(4);
				builder.AddAttribute(5, "Class", "ms-2");
				builder.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, "Processing")));
				builder.CloseComponent();
			}
			else
			{
				builder.OpenComponent<MudFileUpload<IBrowserFile>>(8);
				builder.AddAttribute(9, "FilesChanged", EventCallback.Factory.Create<IBrowserFile>(this, OnUploadImage));
				builder.AddAttribute(10, "Accept", ".png, .jpg, .gif");
				builder.AddAttribute(11, "Style", "margin-top:0px");
				builder.AddAttribute(12, "ActivatorContent", (RenderFragment)(button =>
				{
					button.OpenComponent<MudButton>(13);
					button.AddAttribute(15, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4 9.11 4 6.6 5.64 5.35 8.04 2.34 8.36 0 10.91 0 14c0 3.31 2.69 6 6 6h13c2.76 0 5-2.24 5-5 0-2.64-2.05-4.78-4.65-4.96zM14 13v4h-4v-4H7l5-5 5 5h-3z\"/>");
					button.AddAttribute(17, "Color", Color.Primary);
					button.AddAttribute(18, "Style", "width:100%;");
					button.AddAttribute(19, "Variant", Variant.Filled);
					button.AddAttribute(20, "ChildContent", (RenderFragment)(text => text.AddContent(21, "Upload new photo")));
					button.CloseComponent();
				}));
				builder.CloseComponent();
			}

			builder.OpenComponent<MudText>(22);
			builder.AddAttribute(23, "Typo", Typo.body1);
			builder.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddContent(25, "Allowed JPG, JPEG, GIF, BMP, PNG or WEBP. Max size of 500KB")));
			builder.CloseComponent();

			builder.OpenComponent<AlsalioException>(26);
			builder.AddAttribute(27, "ShowDetail", false);
			// This capture is what OnUploadImage relies on to report errors.
			builder.AddComponentReferenceCapture(28, control => _saveFileExceptionControl = (AlsalioException)control);
			builder.CloseComponent();

			builder.OpenComponent<MudButton>(29);
			builder.AddAttribute(30, "Disabled", ResetButtonDisabled());
			builder.AddAttribute(31, "Variant", Variant.Filled);
			builder.AddAttribute(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetImage));
			builder.AddAttribute(33, "ChildContent", (RenderFragment)(text => text.AddContent(34, "Reset")));
			builder.CloseComponent();
		}
		#endregion
	}
}
