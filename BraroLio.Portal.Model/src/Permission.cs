using System;

namespace BraroLio.Portal.Model;

/// <summary>
/// Permission enum.
/// Represents different permission of user for a particular resource.
/// </summary>
[Flags]
public enum Permission
{
    /// <summary>
    /// Members are bit flags and can be combined; test them with HasFlag or a bitwise AND.
    /// </summary>
    None = 0,
    Read = 1,
    Write = 2,
    Create = 4,
    Delete = 8,
    Execute = 16,
    /// <summary>
    /// Crud is 15 (1+2+4+8) and All is 31, which adds Execute (16).
    /// </summary>
    Crud = Read | Write | Create | Delete,
    All = Read | Write | Create | Delete | Execute,

    // Names the callers use for the members above.
    ReadOnly = Read,
    View = Read,
    AllowView = Read,
    Fetch = Read,
    Update = Write,
    Edit = Write,
    Modify = Write,
    AllowEdit = Write,
    ReadWrite = Read | Write,
    Read_Write = Read | Write,
    CreateReadUpdateDelete = Crud,
    Manage = Crud,
    All_Stripped = Crud,
    Full = All,
}
