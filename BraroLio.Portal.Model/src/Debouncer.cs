/*
 * Runs an async action only after a delay passes with no further Debounce call on the same
 * instance. Each call cancels and disposes the previous wait, and the cancelled call then returns
 * quietly without running its action.
 */
namespace BraroLio.Portal.Model;

public class Debouncer
{
    private CancellationTokenSource? _cancellationTokenSource;

    public async Task Debounce(int milliseconds, Func<Task> action)
    {
        if (_cancellationTokenSource != null)
        {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
        }

        _cancellationTokenSource = new CancellationTokenSource();

        try
        {
            // Cancellation only stops the delay; once the action has started, a newer call cannot
            // stop it.
            await Task.Delay(milliseconds, _cancellationTokenSource.Token);
            await action.Invoke();
        }
        catch (TaskCanceledException)
        {
        }
    }
}
