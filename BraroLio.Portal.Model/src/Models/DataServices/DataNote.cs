/*
 * Record pairing a note's type label with its text.
 */
using System;

namespace BraroLio.Portal.Model.Models.DataServices
{
    public record DataNote(string Type, string Text)
    {

    }
}
