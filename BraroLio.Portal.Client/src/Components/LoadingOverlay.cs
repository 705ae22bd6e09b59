/*
 * Counts nested loading requests so the overlay stays shown until each SetLoading(true) has been
 * matched by a SetLoading(false), and raises IsLoadingChangedEvent when IsLoading changes.
 */
using System;
using System.Threading;

namespace BraroLio.Portal.Client.Components
{
    public class LoadingOverlay
    {
        private int _loadingCount;
        public bool IsLoading { get; private set; }

        public event EventHandler IsLoadingChangedEvent;

        public void SetLoading(bool loading)
        {
            if (loading)
            {
                Interlocked.Increment(ref _loadingCount);
            }
            else if (_loadingCount > 0 && !loading)
            {
                // The count is decremented only while above zero, so extra false calls leave it at
                // zero.
                Interlocked.Decrement(ref _loadingCount);
            }

            // Example: true, true, false leaves the count at 1 and IsLoading true, with no second
            // event; another false brings it to 0, sets IsLoading false and raises the event.
            if ((_loadingCount > 0 && !IsLoading) || (_loadingCount == 0 && IsLoading))
            {
                IsLoading = loading;
                IsLoadingChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
