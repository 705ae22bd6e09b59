/*
 * Extends a dispute detail item with review flags and free-text review comments for the
 * reconciliation page.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.FrontEnd.Pages.ReconPageComponents;

public class LineItemReviewDto: DisputeDetailItemDto
{
    /// <summary>
    /// True only for a positive DisputeDetailId; zero or a negative value gives false.
    /// </summary>
    public bool Enabled => DisputeDetailId > 0;

    public bool IsDispute { get; set; }   
    public bool IsReconItemId { get; set; }   

    public string ReviewComments { get; set; }
}
