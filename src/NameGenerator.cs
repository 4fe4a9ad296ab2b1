/// <summary>
/// Bound in MainInstaller; nothing asks it for a name yet.
/// </summary>
public class NameGenerator
{
}
