/// <summary>
/// Handler signature that takes a buff and an ActivityType value and returns nothing.
/// </summary>
public delegate void BuffEvent(Buff buff, ActivityType type);
