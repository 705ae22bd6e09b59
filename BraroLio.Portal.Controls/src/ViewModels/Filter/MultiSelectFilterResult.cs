/*
 * Holds the values chosen in a multi-select filter, starting empty.
 */
using System.Collections.Generic;

namespace BraroLio.Portal.Controls.ViewModels.Filter
{
    public class MultiSelectFilterResult
    {
        public List<string> Selected { get; set; } = new List<string>();
    }
}
