/// <summary>
/// マスターの1行. 列名と同じ名前のプロパティを持つ.
/// </summary>
public class MasterBase {
}
