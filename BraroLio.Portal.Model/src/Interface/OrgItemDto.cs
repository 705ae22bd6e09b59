using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// A list entry for an org. It is compared and hashed by OrgName alone, so it behaves well in
    /// sets and dropdowns.
    /// </summary>
    public class OrgItemDto
    {

        /// <summary>
        /// The org identifier in the database
        /// </summary>
        public int OrgId { get; set; }

        /// <summary>
        /// Organisation code. This is a unique code that will also be used
        /// to bill. Typically the code is a unique agreed code.
        /// </summary>
        public string OrgCode { get; set; } = string.Empty;

        /// <summary>
        /// Organaisation name.
        /// </summary>
        public string OrgName { get; set; } = string.Empty;

        /// <summary>
        /// Copies only the id, code and name. A null org throws NullReferenceException rather than
        /// giving null.
        /// </summary>
        public static explicit operator OrgItemDto(Org org)
        {
           return new OrgItemDto { OrgId = org.OrgId, OrgName = org.OrgName, OrgCode = org.OrgCode };
        }

        /// <summary>
        /// Two items with the same name are equal even when their OrgId and OrgCode differ, so a
        /// HashSet keeps only one of them.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var value = obj as OrgItemDto;
            // When obj is null or of another type, value is null and the null-conditional gives
            // null, which never equals a non-null name, so the result is false.
            return value?.OrgName == OrgName;
        }

        public override int GetHashCode()
        {
            // Uses the same key as Equals, so equal items always share a hash code. A null name
            // hashes to 0.
            return OrgName?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            // Returns the name alone, so a bound list shows the org name.
            return OrgName;
        }
    }
}
