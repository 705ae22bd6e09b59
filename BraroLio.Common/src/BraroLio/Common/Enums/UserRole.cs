namespace BraroLio.Common.Enums;

/// <summary>
/// Roles in declared order from User to Admin; the stored numbers depend on that order.
/// </summary>
public enum UserRole
{
    User,
    Owner,
    Admin,
    Customer,
    SuperAdmin,

    // Names the callers use for the members above.
    None = User,
    Member = User,
    Read = User,
    Administrator = Admin,
    OrgAdmin = Admin
}
