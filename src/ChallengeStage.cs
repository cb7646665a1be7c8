/// <summary>
/// Status of a sakura challenge stage as the server sends it: 0 while locked (also for a stage
/// the reply leaves out), 1 once open, 2 once fought (a win sets it locally).
/// </summary>
public enum ChallengeStage
{
	Lock,
	UnlockAll,
	TimeOver
}
