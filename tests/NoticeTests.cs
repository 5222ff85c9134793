/*
 * Checks the server notice flow against a local HttpListener. Each test chooses what the listener
 * answers, launches the game pointed at it, waits for the check's log line, then inspects the
 * notice dialog. Relaunch keeps the same PlayerPrefs, so a test can follow which notices were
 * already shown across several launches.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class NoticeTests : IDisposable
{
	/// <summary>
	/// The listener lasts one test, since xunit creates a new test class instance for each test and
	/// disposes it afterwards.
	/// </summary>
	readonly HttpListener server = new HttpListener();
	readonly string url;
	/// <summary>
	/// Query string of the latest non-image request. The serve task sets it on its own thread, and
	/// tests read it after WaitForCheck.
	/// </summary>
	string lastQuery;

	/// <summary>Serves the notices, or an answer of that status and body, and a blank image, on a free loopback port.</summary>
	public NoticeTests()
	{
		// Binding port 0 lets the OS pick a free loopback port. The probe is stopped at once so
		// the HttpListener can take that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		server.Prefixes.Add(url);
		server.Start();
	}

	/// <summary>
	/// Answers requests in a background loop while the listener runs. Requests for the image path
	/// get 200 and a fixed small body; all other requests get the given status and body.
	/// </summary>
	void Serve(int status, string body) => Task.Run(async () =>
	{
		while (server.IsListening)
		{
			HttpListenerContext context = await server.GetContextAsync();
			bool image = context.Request.Url.AbsolutePath == "/blank.png";
			if (!image) lastQuery = context.Request.Url.Query;
			byte[] bytes = image ? new byte[] { 137, 80, 78, 71 } : Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = image ? 200 : status;
			await context.Response.OutputStream.WriteAsync(bytes);
			context.Response.Close();
		}
	});

	public void Dispose() => server.Close();

	/// <summary>
	/// Three notices in order: the first has an id and link but no image, the second has no id, and
	/// the third has an image on this server. Successive launches show "first" and then "second",
	/// so the id-less entry is never shown.
	/// </summary>
	string Notices => "[{\"id\":\"1\",\"text\":\"first\",\"link_url\":\"http://example.test/1\",\"image_url\":\"\"},"
		+ "{\"text\":\"no id\",\"link_url\":\"\",\"image_url\":\"\"},"
		+ "{\"id\":\"2\",\"text\":\"second\",\"link_url\":\"http://example.test/2\",\"image_url\":\"" + url + "blank.png\"}]";

	static ServerNoticeDialog Dialog => Game.Find<ServerNoticeDialog>();

	/// <summary>
	/// The check appends a lang parameter to this query: with LANG en_US from Game.Start, the first
	/// test expects "?app=test&amp;lang=en".
	/// </summary>
	void Launch() => Game.Start(null, url + "notice.json?app=test");

	/// <summary>A next launch with the PlayerPrefs of the last, and a new log.</summary>
	static void Relaunch()
	{
		Console.SetOut(Game.Log = new System.IO.StringWriter());
		Engine.LoadScene("default");
		Engine.Step(Game.Frame);
	}

	/// <summary>
	/// Waits until the dialog code logs its check result, or until RunUntil's limit.
	/// </summary>
	static void WaitForCheck() => Game.RunUntil(() => Game.Log.ToString().Contains("CheckServerNotice:"));

	[Fact]
	public void EachNoticeIsShownOnceTextOnlyOrWithItsImage()
	{
		Serve(200, Notices);
		Launch();
		WaitForCheck();
		Assert.Equal("?app=test&lang=en", lastQuery);
		Assert.Contains("CheckServerNotice:True", Game.Log.ToString());
		Assert.Equal("first", Dialog.bodyTextOnly.text);
		Assert.False(Dialog.bodyTextWithImage.gameObject.activeInHierarchy);
		Assert.False(Dialog.rawImage.gameObject.activeInHierarchy);
		// Half a second is past the scale tween's default 0.3 s, so the scale has reached its
		// target.
		Game.Run(0.5f);
		Assert.Equal(Vector3.one, Dialog.utScale.transform.localScale);

		Dialog.OnButtonClick("close");
		Relaunch();
		WaitForCheck();
		// The image arrives after the text, so the test waits for the texture before checking.
		Game.RunUntil(() => Dialog.rawImage.texture);
		Assert.Equal("second", Dialog.bodyTextWithImage.text);
		Assert.False(Dialog.bodyTextOnly.gameObject.activeInHierarchy);
		Assert.True(Dialog.rawImage.texture);

		Dialog.OnButtonClick("close");
		Relaunch();
		WaitForCheck();
		// Third launch: both notices with ids have been shown, so nothing remains.
		Assert.Contains("CheckServerNotice:False", Game.Log.ToString());
		Assert.Null(Dialog);
	}

	[Fact]
	public void OkOpensTheLinkAndAnyButtonCloses()
	{
		Serve(200, Notices);
		Launch();
		WaitForCheck();
		Dialog.OnButtonClick("ok");
		// Unity destroys objects at the end of the frame, so one step is needed before Find stops
		// returning the dialog.
		Engine.Step(Game.Frame);
		Assert.Contains("Application.OpenURL: http://example.test/1", Game.Log.ToString());
		Assert.Null(Dialog);

		Relaunch();
		WaitForCheck();
		// The second launch shows the "second" notice. Its link must not open because close is
		// pressed.
		Game.RunUntil(() => Dialog);
		Dialog.OnButtonClick("close");
		Engine.Step(Game.Frame);
		Assert.DoesNotContain("OpenURL", Game.Log.ToString());
		Assert.Null(Dialog);
	}

	[Fact]
	public void ANoticeWithoutAnImageFieldIsShownTextOnly()
	{
		Serve(200, "[{\"id\":\"3\",\"text\":\"plain\",\"link_url\":\"\"}]");
		Launch();
		WaitForCheck();
		Assert.Equal("plain", Dialog.bodyTextOnly.text);
		Assert.False(Dialog.bodyTextWithImage.gameObject.activeInHierarchy);
		Assert.False(Dialog.rawImage.gameObject.activeInHierarchy);
	}

	[Theory]
	[InlineData(500, "[{\"id\":\"9\",\"text\":\"down\",\"link_url\":\"\",\"image_url\":\"\"}]")]
	[InlineData(200, "<html>maintenance</html>")]
	[InlineData(200, "{\"notices\":[]}")]
	[InlineData(0, "")]
	public void AnErrorOrABodyThatIsNotANoticeListShowsNothing(int status, string body)
	{
		// Status 0 means there is no server at all: stopping the listener makes the request fail.
		if (status == 0) server.Stop();
		else Serve(status, body);
		Launch();
		WaitForCheck();
		Assert.Contains("CheckServerNotice:False", Game.Log.ToString());
		Assert.Null(Dialog);
	}
}
