/*
 * Plain state lookup: a numeric id and code, plus a nullable description and Geo.
 */
namespace BraroLio.Settlements.Model.Entities
{
    public class State
    {
        public int StateId { get; set; }
        public int Code { get; set; }
        public string? Description { get; set; }
        public string? Geo { get; set; }
        public State(){}
    }
}
