/// <summary>
/// Values count from 0 in order, so DAY is the default.
/// </summary>
public enum EDayTime
{
	DAY,
	NIGHT
}
