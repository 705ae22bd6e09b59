using System.Collections.Generic;


namespace BraroLio.Portal.Model
{
    /// <summary>
    /// A query result for a tree data structure
    /// </summary>
    /// <typeparam name="TITEM">The item type</typeparam>
    public class TreeQueryResult<TITEM>
    {
        /// <summary>
        /// The tree items
        /// </summary>
        /// <remarks>
        /// These are the visible root nodes
        /// </remarks>
        public List<TITEM> Items { get; set; } = new List<TITEM>();
    }
}
