/// <summary>
/// Which way an ObjectLauncher launches. DOWN comes first so a new launcher drops its objects, as
/// Objectdrop does.
/// </summary>
public enum ELaunchDirection
{
	DOWN,
	UP,
	LEFT,
	RIGHT
}
