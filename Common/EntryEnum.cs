namespace Common
{
	/// <summary>
	/// Kind of entry a post saves: the words for a new entry are one value, the words for an edit another.
	/// </summary>
	public enum EntryEnum
	{
		New = 0,
		Add = New,
		Insert = New,
		Create = New,
		AddNew = New,
		NewEntry = New,
		Save = New,
		Update = 1,
		EDT = Update
	}

	public enum EnumAllowClosedAccount
	{
		No = 0,
		Yes = 1
	}
}
