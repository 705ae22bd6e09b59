using System.Threading.Tasks;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// The <see cref="IEntityInstance{TData, TQuery}"/> interface represents the 
    /// runtime type for any class representing a runtime instance for types implementing <see cref="IEntity{TInstance}"/>
    /// </summary>
    public interface IEntityInstance<TData, TUpdate>
    {
        /// <summary>
        /// The method returns the record for the database model 
        /// or its corresponding DTO type.
        /// </summary>
        /// <returns>A subtype of the a DTO</returns>
        Task<TData> DataAsync();

        /// <summary>
        /// Update operations allow us to modify items of type <typeparamref name="TData"/>.
        /// </summary>
        /// <typeparam name="TUpdate">
        /// <typeparamref name="TUpdate"/> is a type that codifies a set of fields, properties or other values that
        /// can be used to update a asset of type <typeparamref name="TData"/>.
        /// </typeparam>
        /// <returns>A DTO type <typeparamref name="TData"/> representing the account object has been updated.</returns>
        Task<TData> UpdateAsync(TUpdate item);

        /// <summary>
        /// The delete operation removes the <typeparamref name="TData"/> from the database.
        /// </summary>
        Task DeleteAsync();
    }
}
