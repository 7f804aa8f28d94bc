/*
 * Helper tests that need no browser. One starts the built program under mono in a scratch folder
 * and expects its database copy to appear. Others check alias maps, number padding, random values,
 * unique IDs, image download and shrinking, and HTML tree walking. A local HttpListener on a free
 * loopback port answers every request with a counting cookie and "hello". It records each
 * request's path, headers and body, so HTTP and CookieAwareWebClient can be checked for what they
 * send back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CharityScraper;
using CharityScraper.http;
using HtmlAgilityPack;
using OpenQA.Selenium;
using Xunit;

public class HelperTests
{
	/// <summary>
	/// Port 0 lets the system choose a free port. The listener is stopped so the port can be bound
	/// again by the caller.
	/// </summary>
	private static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// Answers every request on 127.0.0.1 with a cookie and "hello", keeping each request as text in seen.
	private static string Serve(List<string> seen)
	{
		string address = "http://127.0.0.1:" + FreePort() + "/";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(address);
		listener.Start();
		// A background thread lets the test process exit even though this loop never ends.
		new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				// Each entry is the path, then the headers, then the body, which is why the post
				// tests check the end of the text.
				seen.Add(context.Request.Url.AbsolutePath + "\n" + context.Request.Headers + new StreamReader(context.Request.InputStream).ReadToEnd());
				// The cookie value is the request count after adding this one, so the first
				// response sets visit=1, the second visit=2.
				context.Response.Headers.Add("Set-Cookie", "visit=" + seen.Count);
				byte[] body = System.Text.Encoding.UTF8.GetBytes("hello");
				// The length is set before writing, so the client knows where the body ends.
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return address;
	}

	[Fact]
	public void ProgramStartsAndCopiesItsDatabase()
	{
		// A fresh folder holds only the copied template and map, so the database file can only
		// come from the program.
		string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(folder);
		foreach (string file in new[] { "Database11_template.accdb", "testMap.xml" })
			File.Copy(file, Path.Combine(folder, file));
		Process program = Process.Start(new ProcessStartInfo("mono", "\"" + Path.GetFullPath("CharityScraper.exe") + "\"") { WorkingDirectory = folder, UseShellExecute = false });
		try
		{
			// The wait returns false if the program is still running after 5 s. During that time
			// it should have made Database11.accdb from the template.
			Assert.False(program.WaitForExit(5000));
			Assert.True(File.Exists(Path.Combine(folder, "Database11.accdb")));
		}
		finally
		{
			// Killed in finally so the program never outlives the test, even when an assertion
			// fails.
			Process.GetProcessById(program.Id).Kill();
		}
	}

	[Fact]
	public void MapsGiveSelectorsAndTextsByAlias()
	{
		Assert.Equal(By.CssSelector(".charity"), SelTest.M["Charity"]);
		Assert.Equal(By.Id("UpdateProgress"), SelTest.M["UpdateProgress"]);
		Assert.False(SelTest.M["Charity"].IsBody());
		// An unknown alias gives a body selector, while an unknown text alias gives "".
		Assert.True(SelTest.M["NoSuchAlias"].IsBody());
		Assert.Equal("about:blank", CharityScraper.Test.M["StartUrl"]);
		Assert.Equal("", CharityScraper.Test.M["NoSuchAlias"]);
	}

	[Fact]
	public void ToPadded2NumPadsOnlyZeroToNine()
	{
		// Only 0 to 9 gain a leading zero; -1 and 10 come back unchanged.
		Assert.Equal(new[] { "-1", "00", "09", "10" }, new[] { -1, 0, 9, 10 }.Select(i => i.ToPadded2Num()));
	}

	[Fact]
	public void RandomDataStaysInItsRange()
	{
		// A null driver is passed; the helpers tested here are expected to work without one.
		Utils utils = BrowserTests.NewUtils(null);
		for (int i = 0; i < 50; i++)
			Assert.InRange(utils.Rnd(3, 6), 3, 5);
		// Four characters, each 1 or 2.
		Assert.Matches("^[12]{4}$", utils.Rnd(1, 3, 4));
		Assert.Matches("^[A-Za-z]$", utils.RandomLetter().ToString());
	}

	[Fact]
	public void RndIDHandsOutEachIDOnce()
	{
		Utils utils = BrowserTests.NewUtils(null);
		// The first call passes true. Across the three calls over 0 to 3, each of 0, 1 and 2 must
		// come out once.
		Assert.Equal(new[] { 0, 1, 2 }, new[] { utils.RndID(0, 3, true), utils.RndID(0, 3), utils.RndID(0, 3) }.OrderBy(i => i));
		// A fourth call, after all three IDs are used, runs on a task and must finish within 10 s
		// with a value in range rather than block.
		Task<int> afterAllHandedOut = Task.Run(() => utils.RndID(0, 3));
		Assert.True(afterAllHandedOut.Wait(10000));
		Assert.InRange(afterAllHandedOut.Result, 0, 2);
	}

	[Fact]
	public void ImagesAreDownloadedAndShrunk()
	{
		string path = Path.GetTempFileName();
		using (Bitmap original = new Bitmap(40, 20))
			original.Save(path, ImageFormat.Png);
		Utils utils = BrowserTests.NewUtils(null);
		Bitmap image = utils.DownloadImage(new Uri(path).AbsoluteUri);
		Assert.Equal(new Size(40, 20), image.Size);
		// 50 halves each side: 40×20 becomes 20×10.
		Assert.Equal(new Size(20, 10), utils.GenerateThumbnail(image, 50).Size);
		// A size of 0 must throw exactly Exception, since Assert.Throws does not accept
		// subclasses.
		Assert.Throws<Exception>(() => utils.GenerateThumbnail(image, 0));
		Assert.Null(utils.DownloadImage(""));
	}

	[Fact]
	public void HttpGetsAndPostsWithCookiesAndLogsFailures()
	{
		List<string> seen = new List<string>();
		string address = Serve(seen);
		CookieContainer cookies = new CookieContainer();
		// The first GET stores the server's visit=1 cookie in the container.
		Assert.Equal("hello", HTTP.getData(address, cookies));
		Assert.Equal("1", cookies.GetCookies(new Uri(address))["visit"].Value);

		Assert.Equal("hello", HTTP.postData(address + "register", "{\"name\":\"Oxfam\"}", cookies));
		// Posting to the "register" path adds X-Requested-With and sends the stored cookie back.
		// Posting to the root does not add the header (next check).
		Assert.Contains("X-Requested-With: XMLHttpRequest", seen[1]);
		Assert.Contains("visit=1", seen[1]);
		Assert.EndsWith("{\"name\":\"Oxfam\"}", seen[1]);
		HTTP.postData(address, "{}", cookies);
		Assert.DoesNotContain("X-Requested-With", seen[2]);

		// Counts error.txt lines first. A GET to a closed port must return "" and append exactly
		// one line.
		int errors = File.Exists("error.txt") ? File.ReadAllLines("error.txt").Length : 0;
		Assert.Equal("", HTTP.getData("http://127.0.0.1:" + FreePort() + "/"));
		Assert.Equal(errors + 1, File.ReadAllLines("error.txt").Length);
	}

	[Fact]
	public void CookieAwareWebClientSendsBackItsCookiesAndAccept()
	{
		List<string> seen = new List<string>();
		string address = Serve(seen);
		CookieAwareWebClient client = new CookieAwareWebClient { Accept = "text/html" };
		Assert.Equal("hello", client.DownloadString(address));
		client.DownloadString(address);
		// The first request carries no cookie; the second sends back the visit=1 cookie from the
		// first response.
		Assert.DoesNotContain("visit", seen[0]);
		Assert.Contains("visit=1", seen[1]);
		Assert.Contains("Accept: text/html", seen[0]);
		Assert.Equal("hello", client.UploadString(address, "Oxfam"));
		// Accept is sent on uploads as well as downloads.
		Assert.Contains("Accept: text/html", seen[2]);
	}

	[Fact]
	public void HtmlWalkingSkipsTextAndIgnoredTagsAndClimbs()
	{
		HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
		// The tree: a, a text node, b, i, then c holding d (text x and em y), then u e. The checks
		// below trace walks over it.
		document.LoadHtml("<p id='a'></p> text <b id='b'></b><i></i><div id='c'><span id='d'>x<em>y</em></span></div><u id='e'></u>");
		Func<string, HtmlNode> id = name => document.GetElementbyId(name);
		Assert.Same(id("b"), id("a").NextSiblingElement());
		// Walking back from c skips i and b and lands on a, while walking forward from a stops at
		// b.
		Assert.Same(id("a"), id("c").PreviousSiblingElement());
		// From d, and from the em deep inside it, the next element climbs out of c to e.
		Assert.Same(id("e"), id("d").NextElement());
		Assert.Same(id("e"), document.DocumentNode.SelectSingleNode("//em").NextElement());
		Assert.Same(id("b"), id("c").PreviousElement().PreviousElement());
		// Before a there is only the document root, which is what comes back.
		Assert.Same(document.DocumentNode, id("a").PreviousElement());
		Assert.Same(id("c").PreviousElement(), id("d").FirstChild.PreviousElement());

		// d is replaced by its children, so c now holds x and em directly.
		Assert.True(id("d").UnWrap());
		Assert.Equal("x<em>y</em>", id("c").InnerHtml);
		// c's children move into a new section element in c's place, just before e.
		Assert.True(id("c").UnWrap("section"));
		Assert.Equal("<section>x<em>y</em></section>", id("e").PreviousSibling.OuterHtml);
		// A node with no parent cannot be unwrapped and gives false.
		Assert.False(document.CreateElement("p").UnWrap());
	}

	public class Job
	{
		/// <summary>
		/// Static, so the test can read what the instance made by RunClassMethod received.
		/// </summary>
		public static object[] Arguments;

		public void Run(string name, int count)
		{
			Arguments = new object[] { name, count };
		}
	}

	[Fact]
	public void RunClassMethodRunsOnANewInstanceWithGivenOrDefaultArguments()
	{
		using (Form form = new Form())
		{
			// With no arguments given, the parameters' default values null and 0 are passed.
			form.RunClassMethod(typeof(Job), typeof(Job).GetMethod("Run"));
			Assert.Equal(new object[] { null, 0 }, Job.Arguments);
			form.RunClassMethod(typeof(Job), typeof(Job).GetMethod("Run"), "Oxfam", 3);
		}
		Assert.Equal(new object[] { "Oxfam", 3 }, Job.Arguments);
	}
}
