public enum ACTIVITY_TASK_STATUS
{
	/// <summary>
	/// Codes follow declaration order, so default(ACTIVITY_TASK_STATUS) is CANGET, not None.
	/// </summary>
	CANGET,
	CANTGET,
	ALREDYGET,
	REPLACEMENTGET,
	None,
	/// <summary>
	/// The days-task screens read NOTREACH as the claimable state, so it shares CANGET's code.
	/// </summary>
	NOTREACH = CANGET
}
