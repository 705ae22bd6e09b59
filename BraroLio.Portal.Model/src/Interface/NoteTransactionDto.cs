/*
 * Holds a note's title, content, ID and an optional created date; both strings default to empty.
 */
using System;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;
public class NoteTransactionDto
{
    public string Title { get; set; } = string.Empty;
    public string HtmlContent { get; set; } = string.Empty;
    public int NoteId { get; set; }
    public DateTime? CreatedDate { get; set; }
}
