/*
 * Collects the outcome of invoice checks: errors, warnings and disputes, plus a success flag. Its
 * methods return the same instance, so calls can be chained. Apply folds another response into
 * this one, so the results of several checks merge into a single outcome.
 */
using System.Collections.Generic;
using System.Linq;
using BraroLio.Taldaza.SharedModel.Dto;

namespace BraroLio.Taldaza.SharedModel.Response;

public class TaldazaInvoiceCheckResponse
{
    /// <summary>
    /// Leaves IsSuccess false, so a response built this way reads as failed until IsSuccess is set.
    /// </summary>
    public TaldazaInvoiceCheckResponse()
    {
    }

    public TaldazaInvoiceCheckResponse(bool isSuccess)
    {
        IsSuccess = isSuccess;
    }

    public List<string> Errors { get; set; } = new();
    public List<string> Warnings { get; set; } = new();
    public List<DisputeDetailItemDto> Disputes { get; set; } = new();
    public bool IsSuccess { get; set; }

    /// <summary>
    /// Any added error forces IsSuccess to false.
    /// </summary>
    public TaldazaInvoiceCheckResponse AddError(string error)
    {
        Errors.Add(error);
        IsSuccess = false;
        return this;
    }

    /// <summary>
    /// Replaces the dispute list rather than appending to it, so any disputes gathered earlier are
    /// dropped.
    /// </summary>
    public TaldazaInvoiceCheckResponse AddError(string error, List<DisputeDetailItemDto> disputes)
    {
        Errors.Add(error);
        IsSuccess = false;
        Disputes = disputes;
        return this;
    }

    /// <summary>
    /// Adding a warning does not change IsSuccess.
    /// </summary>
    public TaldazaInvoiceCheckResponse AddWarnings(string error)
    {
        Warnings.Add(error);
        return this;
    }

    /// <summary>
    /// Apply can only lower IsSuccess: for example, a true response that applies a false one ends
    /// false, with the other response's errors appended. Warnings and disputes are appended
    /// whatever the other response's success flag is.
    /// </summary>
    public TaldazaInvoiceCheckResponse Apply(TaldazaInvoiceCheckResponse res)
    {
        //Errors are collated
        if (!res.IsSuccess)
        {
            IsSuccess = false;
            Errors.AddRange(res.Errors);
        }

        //collate warnings
        Warnings.AddRange(res.Warnings);

        if (res.Disputes.Any())
        {
            Disputes.AddRange(res.Disputes);
        }

        return this;
    }
}
