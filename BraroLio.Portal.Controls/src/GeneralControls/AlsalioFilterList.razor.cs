using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Linq;

namespace BraroLio.Portal.Controls.GeneralControls
{
    /// <summary>
    /// A generic filter list component that allows filtering items based on specified fields.
    /// Supports pagination and custom item templates.
    /// </summary>
    /// <typeparam name="T">The type of items displayed in the list.</typeparam>
    public class AlsalioFilterList<T> : ComponentBase
    {
        /// <summary>
        /// Only the text field updates this; a changed search text takes the list back to its
        /// first page.
        /// </summary>
        private string _textValue = string.Empty;
        private int _selectedPage = 1;

        /// <summary>
        /// Gets or sets the collection of items to be displayed in the list.
        /// </summary>
        [Parameter]
        public IEnumerable<T>? Items { get; set; }

        /// <summary>
        /// Gets or sets the template used to render each item in the filtered list.
        /// </summary>
        [Parameter]
        public RenderFragment<T>? ItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the number of items to be displayed per page when pagination is enabled.
        /// Default value is 5.
        /// </summary>
        [Parameter]
        public int ItemsPerPage { get; set; } = 5;

        /// <summary>
        /// Gets or sets the list of field names to be used for filtering items.
        /// </summary>
        [Parameter]
        public List<string> SearchFields { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets a value indicating whether pagination is enabled for the list.
        /// Default value is true.
        /// </summary>
        [Parameter]
        public bool UsePagination { get; set; } = true;

        /// <summary>
        /// Gets or sets the maximum height of the list container when pagination is disabled.
        /// Default value is "300px".
        /// </summary>
        [Parameter]
        public string MaxHeight { get; set; } = "300px";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.OpenComponent<MudTextField<string>>(1);
            // An empty regex mask is passed to the text field.
            builder.AddAttribute(2, "Mask", new RegexMask("", null));
            builder.AddAttribute(3, "Class", "ma-2 mb-5");
            builder.AddAttribute(4, "Label", "Search");
            builder.AddAttribute(5, "Variant", Variant.Outlined);
            builder.AddAttribute(6, "Margin", Margin.Dense);
            builder.AddAttribute(7, "Value", _textValue);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _textValue = value; _selectedPage = 1; }));
            builder.CloseComponent();
            builder.CloseElement();

            if (UsePagination)
            {
                // Pages are numbered from 1; VisibleItems skips (page - 1) * ItemsPerPage items.
                foreach (var item in VisibleItems)
                {
                    builder.AddContent(9, ItemTemplate!(item));
                }

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "style", "display: flex; flex-direction: row; justify-content: center");
                builder.OpenComponent<MudPagination>(12);
                builder.AddAttribute(13, "BoundaryCount", 1);
                builder.AddAttribute(14, "MiddleCount", 1);
                // Derived from the filtered count; a new search starts again at page 1.
                builder.AddAttribute(15, "Count", TotalPages);
                builder.AddAttribute(16, "Selected", _selectedPage);
                builder.AddAttribute(17, "SelectedChanged", EventCallback.Factory.Create<int>(this, value => _selectedPage = value));
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(18, "div");
            // Without pagination all filtered items go in one scroll box, capped at MaxHeight.
            builder.AddAttribute(19, "style", "max-height:" + MaxHeight + ";overflow:scroll");
            foreach (var item in FilteredItems)
            {
                builder.AddContent(20, ItemTemplate!(item));
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Gets the filtered list of items based on the search text and specified search fields.
        /// If no search text is provided, returns all items.
        /// </summary>
        private IEnumerable<T> FilteredItems
        {
            get
            {
                // Returns Items unchanged, so a null Items reaches the render loops.
                if (string.IsNullOrWhiteSpace(_textValue))
                    return Items;

                // Matching ignores case and surrounding spaces; "  Ab " finds "cab".
                var searchText = _textValue.Trim().ToLower();
                // With no SearchFields, every item is filtered out once text is entered.
                return Items.Where(item => SearchFields.Any(field => GetFieldValue(item, field).ToLower().Contains(searchText)));
            }
        }

        /// <summary>
        /// Gets the collection of visible items for the current page when pagination is enabled.
        /// </summary>
        private IEnumerable<T> VisibleItems => FilteredItems.Skip((_selectedPage - 1) * ItemsPerPage).Take(ItemsPerPage);

        /// <summary>
        /// Gets the total number of pages needed to display all filtered items with pagination.
        /// </summary>
        private int TotalPages => (int)Math.Ceiling(FilteredItems.Count() / (double)ItemsPerPage);

        /// <summary>
        /// Updates the search text and resets the page to first page when search input changes.
        /// </summary>
        /// <param name="e">The change event arguments containing the new search text.</param>
        private void UpdateFilteredItems(ChangeEventArgs e)
        {
            _textValue = e.Value?.ToString();
            _selectedPage = 1;
        }

        /// <summary>
        /// Gets the string value of a specific field from an item using reflection.
        /// </summary>
        /// <param name="item">The instance to get the property value from.</param>
        /// <param name="field">The name of the property to retrieve.</param>
        /// <returns>The string representation of the property value, or an empty string if the property doesn't exist.</returns>
        private string GetFieldValue(T item, string field)
        {
            // Looks up the property on the item's runtime type; a null item or a missing property
            // gives an empty string, so it never matches.
            var property = item?.GetType().GetProperty(field);
            return property != null ? (property.GetValue(item)?.ToString() ?? string.Empty) : string.Empty;
        }
    }
}
