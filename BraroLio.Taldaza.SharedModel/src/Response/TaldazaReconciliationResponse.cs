/*
 * Wraps a list of reconciliation result DTOs; the list starts empty, so callers can add to it or
 * iterate over it without null checks.
 */
using System.Collections.Generic;
using BraroLio.Taldaza.SharedModel.Dto;

namespace BraroLio.Taldaza.SharedModel.Response;

public class TaldazaReconciliationResponse
{

    public TaldazaReconciliationResponse()
    {
        
    }
    
    public List<ReconciliationResultDto> ReconciliationResults { get; set; } = new();

}
