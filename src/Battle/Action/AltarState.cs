/// <summary>
/// Two values, PREPARE_SPELL at 0 and WAIT_USE_SPELL at 1.
/// </summary>
public enum AltarState
{
	PREPARE_SPELL,
	WAIT_USE_SPELL
}
