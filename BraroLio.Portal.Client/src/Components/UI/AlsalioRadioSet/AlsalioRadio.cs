/*
 * Holds one radio choice: its label text, a checked flag and the item value it selects.
 */
namespace BraroLio.Portal.Client.Components.UI.AlsalioRadioSet
{
    public class AlsalioRadio<T>
    {
        public string Label { get; set; } = string.Empty;
        public bool IsChecked { get; set; }
        public T? Item { get; set; }
    }
}
