using System;

public static class Define {

	/// <summary>
	/// 告知サーバの URL. 環境変数 SERVER_NOTICE_URL で変更できる. クエリ付きで、末尾に &amp;lang= が付く.
	/// </summary>
	public static string SERVER_NOTICE_URL {
		get {
			return Environment.GetEnvironmentVariable ("SERVER_NOTICE_URL") ?? "http://localhost:8000/notice.json?app=pettank";
		}
	}
}
