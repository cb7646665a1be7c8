/// <summary>
/// Reply codes of ServerCommand callbacks; 0 is success.
/// </summary>
public enum NetErrorCode
{
	Success = 0
}
