/// <summary>
/// 文字列..
/// </summary>
public class StringMasterTable : MasterTableBase<StringMaster>
{
	/// <summary>
	/// Resource path handed to the inherited Load(string) by the parameterless Load.
	/// </summary>
	private static readonly string FilePath = "Master/StringMaster";

	public void Load()
	{
		Load(FilePath);
	}
}
