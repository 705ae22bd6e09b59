using System;

namespace BraroLio.Common.Exceptions.DataServices
{
    /// <summary> Exception for have not enough access for manipulate with api </summary>
    public class DataServiceAccessDenied : Exception
    {
        /// <summary>
        /// The caller supplies the full text, because no prefix is added here.
        /// </summary>
        public DataServiceAccessDenied(string msg) : base(msg)
        {
            
        }
    }
}
