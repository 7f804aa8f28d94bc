using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CharityScraper;
using OpenQA.Selenium;
using Xunit;

/// <summary>
/// xUnit runs tests in one collection one at a time, which these need because they share the held
/// driver.
/// </summary>
[Collection("Browser")]
public class BrowserTests
{
	// Writes html to a page of its own and gives its file:// address.
	internal static string Page(string html)
	{
		// A new Guid per call gives each page its own file, so pages written earlier are not
		// overwritten.
		string path = Path.Combine(Path.GetTempPath(), "charityscraper-" + Guid.NewGuid() + ".html");
		File.WriteAllText(path, "<html><body>" + html + "</body></html>");
		return new Uri(path).AbsoluteUri;
	}

	private static IWebDriver Open(string html)
	{
		// Uses index 1, the form's default browser.
		IWebDriver driver = DriverHolder.GetInstance(1);
		driver.Navigate().GoToUrl(Page(html));
		return driver;
	}

	internal static Utils NewUtils(IWebDriver driver)
	{
		StringBuilder verificationErrors = new StringBuilder();
		// Utils takes both arguments by ref, so they must be locals. The verification errors
		// collected here are not checked.
		return new Utils(ref driver, ref verificationErrors);
	}

	[Fact]
	public void ScrapeListsTheCharitiesOfTheAddressAndLogsErrors()
	{
		using (CharityScrape form = new CharityScrape())
		{
			form.Show();
			Control address = form.Controls["addressTextBox"];
			Button scrape = (Button)form.Controls["scrapeButton"];
			ListBox.ObjectCollection log = ((ListBox)form.Controls["logListBox"]).Items;
			// The constructor fills the address from Test.M["StartUrl"], which the map test
			// expects to be "about:blank".
			Assert.Equal("about:blank", address.Text);

			// Only the two divs and the span carry class charity, so three names are expected in
			// document order.
			address.Text = Page("<h1>Register</h1><div class='charity'>Red Cross</div><p>Other</p><span class='charity'>Caritas</span><div class='charity'>Oxfam</div>");
			scrape.PerformClick();
			Assert.Equal(new[] { "Red Cross", "Caritas", "Oxfam" }, ((ListBox)form.Controls["charitiesListBox"]).Items.Cast<string>());
			Assert.Equal(new object[] { "Info: 3 charities found" }, log.Cast<object>());

			// An empty address makes the scrape fail. The handler catches it, adds an "Error: "
			// entry as the second log line and leaves the form open.
			address.Text = "";
			scrape.PerformClick();
			Assert.StartsWith("Error: ", (string)log[1]);
			Assert.True(form.Visible);
		}
	}

	[Fact]
	public void DriverHolderKeepsOneDriverUntilReset()
	{
		IWebDriver driver = Open("<h1>Charities</h1>");
		Assert.Equal("Charities", driver.FindElement(By.TagName("h1")).Text);
		// The same instance comes back until ResetDriver, after which a new one is made.
		Assert.Same(driver, DriverHolder.GetInstance(1));
		DriverHolder.ResetDriver();
		Assert.NotSame(driver, DriverHolder.GetInstance(1));
	}

	[Fact]
	public void PageActionsFindFillAndClickByAlias()
	{
		IWebDriver driver = Open("<input class='charity' value='a'><input class='charity' value='b'><input id='other' value='c'>");
		// Only the two inputs with class charity match the alias. The third input is expected to
		// stay "c" after the overwrite.
		Assert.Equal(2, driver.Fs("Charity").Count);
		Assert.Equal("a", driver.F("Charity").GetAttribute("value"));
		Assert.True(driver.TextOverWrite("Charity", "Unicef"));
		Assert.Equal(new[] { "Unicef", "Unicef", "c" }, driver.FindElements(By.TagName("input")).Select(e => e.GetAttribute("value")));

		driver.Navigate().GoToUrl(Page("<button class='charity' onclick=\"document.title='first'\">1</button><button class='charity' onclick=\"document.title='second'\">2</button><button class='charity' onclick=\"document.title='last'\">3</button>"));
		// Index 1 clicks the second match, and -1 is expected to click the last.
		driver.ClickImplicit("Charity", 1);
		Assert.Equal("second", driver.Title);
		driver.ClickImplicit("Charity", -1);
		Assert.Equal("last", driver.Title);

		driver.Navigate().GoToUrl(Page("<button class='charity' onclick=\"document.getElementById('UpdateProgress').style.display='block'\">show</button><div id='UpdateProgress' style='display:none'>busy</div>"));
		// The button reveals the progress div, so clicking until it shows ends after one click.
		driver.ClickUntilVisible("Charity", "UpdateProgress");
		Assert.True(driver.F("UpdateProgress").Displayed);
	}

	[Fact]
	public void UtilsWaitForElementsToComeAndGo()
	{
		// Timers make the charity paragraph appear at 1.5 s, hide the progress div at 2.5 s and
		// remove the paragraph at 3.5 s. The waits below follow that order.
		IWebDriver driver = Open("<div id='UpdateProgress'>busy</div><script>var p = document.createElement('p'); p.className = 'charity';"
			+ "setTimeout(function () { document.body.appendChild(p); }, 1500);"
			+ "setTimeout(function () { document.getElementById('UpdateProgress').style.display = 'none'; }, 2500);"
			+ "setTimeout(function () { document.body.removeChild(p); }, 3500);</script>");
		driver.Wait(0);
		Utils utils = NewUtils(driver);
		Assert.True(utils.IsElementPresent("UpdateProgress"));
		Assert.False(utils.IsElementPresent("Charity"));
		// An unknown alias maps to a body selector (see the map test), yet presence is expected to
		// be false.
		Assert.False(utils.IsElementPresent("NoSuchAlias"));
		Assert.True(utils.WaitElementAppeared("Charity"));
		// Expected to return once the progress div is hidden at 2.5 s.
		Assert.True(utils.aWait(false));
		Assert.False(driver.F("UpdateProgress").Displayed);
		Assert.True(utils.WaitElementDisappeared("Charity"));
		Assert.False(utils.IsElementPresent("Charity"));
		// This wait takes a selector from the map rather than an alias.
		Assert.True(utils.WaitElementHidden(SelTest.M["Charity"]));
	}

	[Fact]
	public void WindowsAreFoundByTitleAndByTheFirstHandle()
	{
		// The first window handle is static and shared across tests, so it is cleared before this
		// test opens its first window.
		CharityScraper.Test.FirstWindowHandle = null;
		IWebDriver driver = Open("<title>First</title>");
		Utils utils = NewUtils(driver);
		Assert.True(utils.SwitchToWindowByTitle("First"));
		utils.openTab(Page("<title>Second</title>"));
		Assert.Equal("Second", driver.Title);
		// ContentFrame is expected to go back to the first window and NewTab to the newest one.
		Assert.Equal("First", driver.SwitchTo().ContentFrame().Title);
		Assert.Equal("Second", driver.SwitchTo().NewTab().Title);
		Assert.True(utils.SwitchToWindowByTitle("First"));
		Assert.Equal("First", driver.Title);
		// A title that no window has raises ArgumentException instead of returning false.
		Assert.Throws<ArgumentException>(() => utils.SwitchToWindowByTitle("Missing"));
		// Resets the driver so the next test does not start with two windows open.
		DriverHolder.ResetDriver();
	}
}
