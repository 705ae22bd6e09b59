/*
 * Describes a tree grid node with identity, names, Level, child flags and child nodes of the same
 * interface, so rows nest recursively.
 */
namespace BraroLio.Portal.Controls.ViewModels.Dashboard
{
    public interface IAlsalioTreeGridBase
    {
        int Id { get; set; }
        string Name { get; set; }
        string DisplayName { get; set; }
        int Level { get; set; }
        string ClassName { get; set; }
        bool IsHasChild { get; set; }
        bool ShowChild { get; set; }
        public IEnumerable<IAlsalioTreeGridBase> Children { get; set; }
    }
}
