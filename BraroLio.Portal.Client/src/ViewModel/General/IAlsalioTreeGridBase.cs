/*
 * Contract for tree grid rows. Children holds nodes of the same interface, so a tree of any depth
 * can be built from it.
 */
namespace BraroLio.Portal.Client.ViewModel.General
{
    public interface IAlsalioTreeGridBase
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string? DisplayName { get; set; }

        public int Level { get; set; }

        public string ClassName { get; set; }

        public bool IsHasChild { get; set; }

        public bool ShowChild { get; set; }

        public IEnumerable<IAlsalioTreeGridBase> Children { get; set; }
    }
}
