/// <summary>
/// Values count from 0 in order; WAITING_TO_BE_ENABLED is the default.
/// </summary>
public enum ETutorialState
{
	WAITING_TO_BE_ENABLED,
	COMPLETED
}
