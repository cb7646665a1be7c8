/// <summary>
/// Role_Change is 0, Role_Login 1 and Role_Create 2.
/// </summary>
public enum RoleSendType
{
	Role_Change,
	Role_Login,
	Role_Create
}
