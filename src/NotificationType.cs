/// <summary>
/// Push id of the sponsor invitation, the same slot that its local push uses.
/// </summary>
public enum NotificationType
{
	SpInvite = 3
}
