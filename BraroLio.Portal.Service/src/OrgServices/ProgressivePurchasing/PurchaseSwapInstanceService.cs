/*
 * Deletes one purchase swap, whose id is fixed when the object is built and is held alongside the
 * shared internal context. Deletion checks permissions first and then loads the swap by that id.
 * It throws an argument exception when no row matches, and otherwise removes the row and saves.
 */
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

public class PurchaseSwapInstanceService : IPurchaseSwapInstance
{
    private readonly InternalContext _internalContext;
    /// <summary>
    /// Fixed at construction; DeleteAsync matches rows against this id.
    /// </summary>
    private readonly int _purchaseSwapId;

    public PurchaseSwapInstanceService(InternalContext internalContext, int purchaseSwapId)
    {
        _internalContext = internalContext;
        _purchaseSwapId = purchaseSwapId;
    }

    public Task<PurchaseSwapDataDto> DataAsync()
    {
        throw new NotImplementedException();
    }

    public Task<PurchaseSwapDataDto> UpdateAsync(PurchaseSwapUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public async Task DeleteAsync()
    {
        _internalContext.ValidatePermissions();

        var data = await _internalContext.CoreRepo.PurchaseSwaps.Items.FirstOrDefaultAsync(n => n.PurchaseSwapId == _purchaseSwapId);

        if (data == null)
            throw new global::Common.Exceptions.AlsalioArgumentException("Purchase swap not found");

        _internalContext.CoreRepo.PurchaseSwaps.Delete(data);
        // Saving right after Delete on the same repository means the removal is stored before the
        // call returns.
        await _internalContext.CoreRepo.SaveChangesAsync();
    }
}
