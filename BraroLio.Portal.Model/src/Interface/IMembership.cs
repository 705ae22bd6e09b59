namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Memberships, with a list scoped to the current user.
    /// </summary>
    public interface IMembership : IEntity<IMembershipInstance, MembershipDataDto, MembershipUpdateDto, MembershipQueryDto, MembershipItemDto>
    {
        /// <summary>
        /// Get the membership list of a user
        /// </summary>
        /// <param name="queryRequest">A membership query object</param>
        /// <returns></returns>
        Task<QueryResult<MembershipItemDto>> MyMembershipListAsync(MembershipQueryDto queryRequest);

        /// <summary>
        /// Create Bulk User Membership
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        Task CreateBulkAsync(List<MembershipUpdateDto> items);
    }
}
