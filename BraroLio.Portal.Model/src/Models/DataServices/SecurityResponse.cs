/*
 * An authorisation result with an optional message, plus an AdjustedDateRange that stays null
 * unless set.
 */
namespace BraroLio.Portal.Model.Models.DataServices
{
	public record SecurityResponse(bool IsAuthorized, string Message = null)
	{
		public DateRange AdjustedDateRange { get; set; }
	}
}
