namespace BraroLio.Portal.Model.Interface.Data
{
    /// <summary>
    /// Data entity is used to identify the Data factory associated with the entity
    /// </summary>
    public interface IDataEntity
    {
        /// <summary>
        /// The data factory that goes with the entity.
        /// </summary>
        IDataFactory Data { get; }
    }
}
