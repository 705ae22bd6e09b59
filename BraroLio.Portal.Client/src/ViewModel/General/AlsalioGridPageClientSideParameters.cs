/*
 * Supplies in-memory grid rows and an optional predicate that decides whether a row passes the
 * current filter items.
 */
namespace BraroLio.Portal.Client.ViewModel.General;

public class AlsalioGridPageClientSideParameters<T>
{
    public List<T> Items { get; set; } = new();

    public Func<T,List<AlsalioGridPageFilterItemViewModel>,bool>? FilterFunc { get; set; }
}
