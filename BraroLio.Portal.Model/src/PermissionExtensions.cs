/*
 * Gives a Permission value bit-flag helpers: checks that given flags are set, adds or removes
 * flags, and builds a value from separate booleans. Every check masks with & and compares the
 * result to the tested flag, so a combined flag such as Crud or All is true only when every bit in
 * it is present; extra bits do not matter.
 */
namespace BraroLio.Portal.Model;

public static class PermissionExtensions
{
    public static bool Read(this Permission permission)
    {
        return (permission & Permission.Read) == Permission.Read;
    }

    public static bool Write(this Permission permission)
    {
        return (permission & Permission.Write) == Permission.Write;
    }

    public static bool Create(this Permission permission)
    {
        return (permission & Permission.Create) == Permission.Create;
    }

    public static bool Delete(this Permission permission)
    {
        return (permission & Permission.Delete) == Permission.Delete;
    }

    public static bool Execute(this Permission permission)
    {
        return (permission & Permission.Execute) == Permission.Execute;
    }

    /// <summary>
    /// True only when every bit of All is set; a value that holds more bits than All still passes.
    /// </summary>
    public static bool All(this Permission permission)
    {
        return (permission & Permission.All) == Permission.All;
    }

    public static bool Crud(this Permission permission)
    {
        return (permission & Permission.Crud) == Permission.Crud;
    }

    public static Permission Grant(this Permission permission, Permission grant)
    {
        return permission | grant;
    }

    /// <summary>
    /// Removes the bits of deny by masking with All minus deny. Any bit outside All is cleared too,
    /// so the result never holds bits that All lacks.
    /// </summary>
    public static Permission Deny(this Permission permission, Permission deny)
    {
        return permission & (Permission.All ^ deny);
    }

    /// <summary>
    /// The receiver is the held set and current is the required set. For example, held Read|Write
    /// with required Read gives true, while required Read|Delete gives false because Delete is
    /// missing. A required set with no bits is always granted.
    /// </summary>
    public static bool Granted(this Permission permission, Permission current)
    {
        return (permission & current) == current;
    }

    public static bool Denied(this Permission permission, Permission current)
    {
        return !Granted(permission, current);
    }
    
    /// <summary>
    /// Starts from None and ORs in one flag for each true argument, so all-false input returns
    /// None.
    /// </summary>
    public static Permission FromParts(bool read, bool write, bool create, bool delete, bool execute, bool ownerShip)
    {
        var crudOperation = Permission.None;

        if (read)
            crudOperation |= Permission.Read;

        if (write)
            crudOperation |= Permission.Write;

        if (create)
            crudOperation |= Permission.Create;

        if (delete)
            crudOperation |= Permission.Delete;

        if (execute)
            crudOperation |= Permission.Execute;
        
        return crudOperation;
    }
}
