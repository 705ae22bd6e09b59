/*
 * Query request for labels that adds an owner name to QueryRequest.
 */
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Interface
{
	public class LabelQueryDto : QueryRequest
	{
		public string OwnerName { get; set; }
	}
}
