namespace Data.SqlSugar;

/// <summary>
/// The application's database handle, handed to each module through ModuleConfiguration. The ORM
/// behind it is not part of this library, and nothing here calls a member of it.
/// </summary>
public class Sugar
{
}
