/// <summary>
/// Values count from 0 in order, so SLUG is the default.
/// </summary>
public enum EEnemyType
{
	SLUG,
	WASP,
	PARTICLE
}
