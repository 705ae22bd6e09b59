namespace BraroLio.Portal.Model.Interface
{
    /* Resource Types
     * 0 org
     * 1 account
     * 2 consumption
     * 3 invoice
     * 4 statement
     * 5 payment
     * 6 site
     * 7 meterData
     * 8 servicerequest
     */
    public interface IResourceInstance : IEntityInstance<ResourceDataDto, ResourceUpdateDto>
    {            
        /// <summary>
        /// Check the resource instance has permission to be accessed by the user
        /// </summary>
        /// <param name="userName">Name of the user</param>
        /// <param name="instanceType">Entity type</param>
        /// <param name="instanceName">Entity Name</param>
        /// <returns></returns>
        Task<bool> Access(string userName, string? instanceType = null, string? instanceName = null);

        /// <summary>
        /// To stop and get resource updated. SP sp_UpdateOrgResource run when this updates.
        /// It will stop resource and set pausereason to me provided .
        /// We need to do this because at present we can not pause the resource when import the resource 
        /// </summary>
        /// <param name="isActive"></param>
        /// <returns></returns>
        Task UpdateOrgResourceAsync(bool isActive);
        
        /// <summary>
        /// A resource's grants, groups and users are child collections.
        /// </summary>
        IGrant Grants { get; }

        IGroup Groups { get; }

        IUser Users { get; }
    }
}
