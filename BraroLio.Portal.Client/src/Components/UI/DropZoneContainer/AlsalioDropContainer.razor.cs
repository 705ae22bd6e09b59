using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.UI.DropZoneContainer
{
    /// <summary>
    /// This component is a wrapper around MudDropContainer.
    /// </summary>
    /// <remarks>
    /// MudDropContainer is generic and requires a single type parameter, the type of the items it holds.
    /// AlsalioDropContainer<TItem, TSelect, TDto, TUpdateDto> is also generic and requires four type parameters: TItem, TSelect, TDto, and TUpdateDto.
    /// That my be overkill. But the Dialog that will call this component needs to be aware of the Dto and UpdateDto types to do the following:
    /// 1. Make the appropo ModelService call to get the data.
    /// 2. Send the appropo data to the API when the user clicks the save button.
    /// </remarks>
    /// <typeparam name="TItem">An enumeration of the possible items that can be dragged and dropped</typeparam>
    /// <typeparam name="TSelect">An enumeration of the possible zones that TItems can be dropped into</typeparam>
    /// <typeparam name="TDto">This is the Dto model the component will need to populate the Items with appropriate data</typeparam>
    /// <typeparam name="TUpdateDto">This is the UpdateDto model the component will need to send back to the API to update the data</typeparam>
    [Authorize]
    public class AlsalioDropContainer<TItem, TSelect, TDto, TUpdateDto> : ComponentBase
    {
        /// <summary>
        /// MudBlazor accepts inline SVG markup as an icon string, so this markup is passed directly
        /// as the search box's AdornmentIcon.
        /// </summary>
        private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";

        public AlsalioDropContainer()
        {
            // Starts with an empty parameter set, so a render before the parent assigns the
            // parameter still finds non-null lists.
            DropContainerParameters = new AlsalioDropContainerParams<TItem, TSelect, TDto, TUpdateDto>();
        }

        /// <summary>
        /// Pass all the drop zone parameters to the component here.
        /// </summary>
        [Parameter]
        public AlsalioDropContainerParams<TItem, TSelect, TDto, TUpdateDto> DropContainerParameters { get; set; }

        /// <summary>
        /// Handles MudDropContainer's ItemDropped event. It is the only place the component changes
        /// an item's zone.
        /// </summary>
        private void ItemUpdated(MudItemDropInfo<AlsalioDropZoneItem<TItem, TSelect>> dropItem)
        {
            if (dropItem.Item != null)
            {
                // Writing the target zone's identifier onto the same item object held in Items is
                // what moves it. On the next render the ItemsSelector places it under the new
                // zone. A drop info without an item changes nothing.
                dropItem.Item.DropZoneIdentifier = dropItem.DropzoneIdentifier;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDropContainer<AlsalioDropZoneItem<TItem, TSelect>>>(0);
            // The list object itself is handed over, so the container sees items added to or
            // changed in DropContainerParameters.Items on its next render.
            builder.AddAttribute(1, "Items", (IEnumerable<AlsalioDropZoneItem<TItem, TSelect>>)DropContainerParameters.Items);
            // This selector alone decides where an item is listed. It uses exact, case-sensitive
            // string equality with the zone's Identifier. An item whose DropZoneIdentifier is
            // null, or matches no zone, is listed in no zone at all.
            builder.AddAttribute(2, "ItemsSelector", new Func<AlsalioDropZoneItem<TItem, TSelect>, string, bool>((item, dropzone) => item.DropZoneIdentifier == dropzone));
            builder.AddAttribute(3, "ItemDropped", EventCallback.Factory.Create<MudItemDropInfo<AlsalioDropZoneItem<TItem, TSelect>>>(this, ItemUpdated));
            builder.AddAttribute(4, "Class", "d-flex flex-wrap flex-grow-1");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderDropZones);
            builder.AddAttribute(6, "ItemRenderer", (RenderFragment<AlsalioDropZoneItem<TItem, TSelect>>)(context => itemBuilder =>
            {
                // Each item is drawn as a plain list entry that shows only its Name.
                itemBuilder.OpenComponent<MudListItem<string>>(0);
                itemBuilder.AddAttribute(1, "Text", context.Name);
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one panel per zone, in the order of the DropZones list.
        /// </summary>
        private void RenderDropZones(RenderTreeBuilder builder)
        {
            // With no parameters, or a null or empty zone list, the container still renders but
            // holds no zones. The items are then listed nowhere.
            if (DropContainerParameters == null || DropContainerParameters.DropZones == null || DropContainerParameters.DropZones.Count == 0)
            {
                return;
            }

            foreach (var dropZone in DropContainerParameters.DropZones)
            {
                // Each zone gets its own paper panel. The "flex-grow-1" class, inside the
                // container's "d-flex flex-wrap", lets the zones share a row and wrap when space
                // runs out.
                builder.OpenComponent<MudPaper>(0);
                builder.AddAttribute(1, "Class", "ma-4 flex-grow-1");
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(paperBuilder =>
                {
                    paperBuilder.OpenComponent<MudList<string>>(0);
                    paperBuilder.AddAttribute(2, "Class", "d-flex flex-column mud-height-full");
                    // The lambda captures the foreach variable. C# gives each iteration its own
                    // variable, so each list renders its own zone rather than the last one.
                    paperBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(listBuilder => RenderDropZone(listBuilder, dropZone)));
                    paperBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Lays out one zone's header, with its title on the left and a search box on the right,
        /// inside a MudDropZone keyed by the zone's Identifier.
        /// </summary>
        private void RenderDropZone(RenderTreeBuilder builder, AlsalioDropZone<TItem, TSelect, TDto, TUpdateDto> dropZone)
        {
            builder.OpenComponent<MudDropZone<AlsalioDropZoneItem<TItem, TSelect>>>(0);
            // ItemsSelector compares each item against this string. Two zones sharing an
            // Identifier would therefore both list the same items, so identifiers need to be
            // unique.
            builder.AddAttribute(1, "Identifier", dropZone.Identifier);
            builder.AddAttribute(2, "Class", "flex-grow-1");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(zoneBuilder =>
            {
                zoneBuilder.OpenComponent<MudGrid>(0);
                zoneBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<MudItem>(0);
                    // The grid has 12 columns, so xs 4 here and xs 8 below give the title one
                    // third of the row and the search box two thirds.
                    gridBuilder.AddAttribute(1, "xs", 4);
                    gridBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(titleBuilder =>
                    {
                        titleBuilder.OpenComponent<MudText>(0);
                        titleBuilder.AddAttribute(1, "Typo", dropZone.TitleTypo);
                        titleBuilder.AddAttribute(2, "Class", "ps-3 pt-2");
                        titleBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, dropZone.Title)));
                        titleBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();

                    // Both MudItem blocks are built by the same gridBuilder. This one starts at
                    // sequence 3 so its numbers never collide with the title block's 0 to 2, which
                    // keeps the render diff stable.
                    gridBuilder.OpenComponent<MudItem>(3);
                    gridBuilder.AddAttribute(4, "xs", 8);
                    gridBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(searchBuilder =>
                    {
                        searchBuilder.OpenComponent<MudTextField<string>>(0);
                        searchBuilder.AddAttribute(1, "Placeholder", "Search");
                        searchBuilder.AddAttribute(2, "Variant", Variant.Text);
                        // Immediate makes ValueChanged fire on each keystroke instead of only when
                        // the field loses focus.
                        searchBuilder.AddAttribute(3, "Immediate", true);
                        searchBuilder.AddAttribute(4, "Adornment", Adornment.End);
                        searchBuilder.AddAttribute(5, "AdornmentIcon", SearchIcon);
                        searchBuilder.AddAttribute(6, "AdornmentColor", Color.Primary);
                        searchBuilder.AddAttribute(7, "Clearable", true);
                        searchBuilder.AddAttribute(8, "Value", dropZone.SearchText);
                        // Typed text is stored back on the zone object. Value then reads it from
                        // there, so the box keeps showing the current SearchText across
                        // re-renders.
                        searchBuilder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => dropZone.SearchText = value));
                        searchBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                zoneBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Holds everything the container renders: the zones and the items. Items are tied to zones
    /// only by matching identifier strings.
    /// </summary>
    public class AlsalioDropContainerParams<TItem, TSelect, TDto, TUpdateDto>
    {
        public AlsalioDropContainerParams()
        {
            // Both lists start empty rather than null, which lets callers add zones and items
            // without creating the lists first.
            DropZones = new List<AlsalioDropZone<TItem, TSelect, TDto, TUpdateDto>>();
            Items = new List<AlsalioDropZoneItem<TItem, TSelect>>();
        }
      
        /// <summary>
        /// The zones that items can be dropped into.
        /// </summary>
        public List<AlsalioDropZone<TItem, TSelect, TDto, TUpdateDto>> DropZones { get; set; }

        /// <summary>
        /// This is the collection of items that can be dragged and dropped. 
        /// Each item has a DropZoneIdentifier property that determines which zone the item is in.
        /// </summary>
        public List<AlsalioDropZoneItem<TItem, TSelect>> Items { get; set; }
    }

    /// <summary>
    /// Holds the per-zone settings. Title, TitleTypo, SearchText and Identifier are read during
    /// rendering, and SearchText is also written back from the search box.
    /// </summary>
    public class AlsalioDropZone<TItem, TSelect, TDto, TUpdateDto>
    {
        public AlsalioDropZone()
        {
        }

        /// <summary>
        /// The title of the zone
        /// </summary>
        public string Title { get; set; } = string.Empty;
        
        /// <summary>
        /// The typographic style for the title in the UI
        /// </summary>
        public Typo TitleTypo { get; set; } = Typo.h5;

        /// <summary>
        /// The text to search for in the zone
        /// </summary>
        public string SearchText { get; set; } = string.Empty;

        /// <summary>
        /// An explicit unique key identifying this zone
        /// </summary>
        public string Identifier { get; set; } = string.Empty;
        
        /// <summary>
        /// Whether this zone allows dragging of items from or within it
        /// </summary>
        public bool AllowDrag { get; set; } = true;

        /// <summary>
        /// Whether this zone allows dropping of items from other zones
        /// </summary>
        public bool AllowDrop { get; set; } = true;

        /// <summary>
        /// Whether this zone allows reordering
        /// </summary>
        public bool AllowReOrder { get; set; }

        /// <summary>
        /// If true, the zone will be readonly
        /// </summary>
        public bool IsReadOnly { get; set; }

         /// <summary>
        /// If true, the zone will be disabled
        /// </summary>
        public bool IsDisabled { get; set; }

        /// <summary>
        /// The CSS class to apply to the zone when an item is being dragged over it
        /// </summary>
        public string DropItemDraggingClass { get; set; } = "mud-info-text";

        /// <summary>
        /// The CSS class to apply to the zone when an item is being dragged from/within it
        /// </summary>
        public string DropZoneDraggingClass { get; set; } = "mud-alert-text-normal";
        
        /// <summary>
        /// Optional method to specify what type of data can be dropped into this zone. 
        /// It receives the item being dragged.  
        /// Return false to prevent the item from settling in the dropZone.
        /// </summary>
        public Func<AlsalioDropZoneItem<TItem, TSelect>, bool>? DropRule { get; set; } 
    }

    /// <summary>
    /// The most basic requirement for an item that can be dragged and dropped is a Name and a DropZoneIdentifier which is what determines the zone it is in.
    /// The Item property is the actual data that will be bound to the MudDropItem component.
    /// The ItemRender knows how to render the item in the zone.
    /// </summary>
    public class AlsalioDropZoneItem<TItem, TSelect>
    {
        /// <summary>
        /// The display Name or Title of the item
        /// </summary>
        public string Name { get; set; } = string.Empty;
       
        /// <summary>
        /// If false, the item will be disabled.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// This is the actual item that will be bound to the MudDropItem component
        /// </summary>
        public TItem? Item { get; set; }

        /// <summary>
        /// The RenderFragment<TItem> that knows how to display the item in the zone
        /// </summary>
        public RenderFragment<TItem>? ItemRenderer { get; set; }

        /// <summary>
        /// Is how you specify what zone this item is in
        /// </summary>
        public string? DropZoneIdentifier { get; set; }
    }
}
