/*
 * Pairs a target nomination status with an async action to run against the nomination. When no
 * action is given, a no-op that completes immediately is used, so PostActionAsync is never null.
 */
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

using Entities.ProgressivePurchasing;

public class StatusTransitionAction
{       
    public StatusTransitionAction(NominationStatusEnum newStatus, Func<ContractNomination, Task>? postAction = null)
    {

        this.NewStatus = newStatus;        
        this.PostActionAsync = postAction ?? DefaultPostActionAsync;
    }

    public NominationStatusEnum NewStatus { get; }    
    public Func<ContractNomination, Task> PostActionAsync { get; }

    private async Task DefaultPostActionAsync(ContractNomination contractNomination)
    {
        await Task.CompletedTask;
    }
}
