namespace com.garrarel.coltexpress
{
	public enum ERegisterErrorCode
	{
		/// <summary>
		/// None is 0 for a registration with no error; each API code keeps the numeric order given
		/// here.
		/// </summary>
		None = 0,

		API001, // BAD_FORMAT
		API003, // BAD_MAIL_FORMAT
		API006, // USER_ALREADY_EXIST
		API011, // BAD_PASSWORD_FORMAT
		API012, // BAD_USERNAME_FORMAT
		API013, // BAD_DOB_FORMAT
	}
}
