namespace Common
{
	/// <summary>
	/// Kind of entry a post saves: a new entry or an edit.
	/// </summary>
	public enum EntryEnum
	{
		New = 0,
		Update = 1
	}

	public enum EnumAllowClosedAccount
	{
		No = 0,
		Yes = 1
	}
}
