/// <summary>
/// 文字列.
/// </summary>
public class StringMaster : MasterBase {
	/// <summary>
	/// One row per key, with one text per language; StringMasterManager returns the column matching
	/// its current language name.
	/// </summary>
	public string key{ get; private set; }
	public string ja{ get; private set; }
	public string en{ get; private set; }
	public string tc{ get; private set; }
	public string sc{ get; private set; }
	public string ko{ get; private set; }
}
