/// <summary>
/// Instagram post outcomes; RESULT_OK is 0 and the failure cases follow it.
/// </summary>
public enum InstagramPostResult
{
	RESULT_OK,
	NO_APPLICATION_INSTALLED,
	USER_CANCELLED,
	SYSTEM_VERSION_ERROR,
	INTERNAL_EXCEPTION
}
