/// <summary>
/// Values count from 0 in order, so NORMAL is the default.
/// </summary>
public enum EFacialGroup
{
	NORMAL,
	TIRED,
	ANGRY
}
