/*
 * Wraps a WebDriver given at construction with helpers for random test data, polling waits on
 * elements, window switching, script calls and image download. Aliases resolve through SelTest.M.
 * Waits and switches that time out append a message to the shared StringBuilder and return false
 * instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Timers;
using System.Collections.Generic;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using CharityScraper;

internal class Utils
{
	private System.Text.StringBuilder VerificationErrors = null;
	private IWebDriver driver = null;

	/// <summary>
	/// The ref parameters only copy the current references into fields, so reassigning the caller's
	/// variables later does not reach this instance.
	/// </summary>
	public Utils(ref IWebDriver driver, ref System.Text.StringBuilder verificationErrors)
	{

		VerificationErrors = verificationErrors;
		this.driver = driver;
	}

	private Utils()
	{
	}
	private int RndCounter = 0;
	private static List<int> LastRndms = new List<int>();
	/// <summary>
	/// Each call builds a new Random. The first call seeds with the current millisecond. A second
	/// call at millisecond 500 seeds 498 and returns its third draw, since two draws are discarded.
	/// At call 13 the counter resets to 0, so that call returns its first draw and the cycle
	/// restarts; max is exclusive.
	/// </summary>
	public int Rnd(int min, int max)
	{
		RndCounter++;

		if (RndCounter == 1) return new Random(DateTime.Now.Millisecond).Next(min, max);

		Random r = new Random(DateTime.Now.Millisecond - RndCounter);


		if (RndCounter > 12) RndCounter = 0;
		int tmp = r.Next(min, max);
		for (int i = 0; i < RndCounter; i++) tmp = r.Next(min, max);
		return tmp;
	}
	public string Rnd(int min, int max, int times)
	{
		string result = "";
		// Results are concatenated, so Rnd(0, 10, 3) gives three digits such as "472", and with
		// max above 10 the length varies.
		for (int i = 0; i < times; i++) result = result + Rnd(min, max).ToString();
		return result;
	}

	public int RndID(int min, int max, bool reset = false)
	{
		if (reset) LastRndms = new List<int>();
		int tmp = Rnd(min, max);
		int attempts = 0;
		// The history is static and shared by all instances. attempts & 1024 first equals 1024 at
		// attempt 1024, after which a repeated value is accepted and still added.
		while ((LastRndms.Contains(tmp)) && ((attempts & 1024) != 1024))
		{
			tmp = Rnd(min, max);
			attempts++;
		}
		LastRndms.Add(tmp);
		return tmp;
	}
	public bool IsElementPresent(string eltMap)
	{

		if (SelTest.M[eltMap].IsBody()) return false;

		return IsElementPresent(SelTest.M[eltMap]);
	}
	public bool IsElementPresent(By by)
	{

		// NoSuchElementException ends the check at once, a stale reference is retried up to four
		// times, and any other exception propagates.
		int retries = 0;
		while (retries < 4)
		{
			try
			{
				this.driver.FindElement(by);
				return true;
			}
			catch (NoSuchElementException e) { return false; }
			catch (StaleElementReferenceException e) { retries++; }
		}
		return false;
	}

	public bool WaitElementDisappeared(string eltMap)
	{

		if (SelTest.M[eltMap].IsBody()) return false;

		return WaitElementDisappeared(SelTest.M[eltMap]);
	}

	public bool WaitElementDisappeared(By elt)
	{
		TimeSpan start = new TimeSpan(DateTime.Now.Ticks);
		bool elementPresent = true;
		while (elementPresent)
		{
			// Polls with no pause until the element is gone or 20 seconds pass.
			if ((new TimeSpan(DateTime.Now.Ticks) - start) < new TimeSpan(0, 0, 20))
				elementPresent = IsElementPresent(elt);
			else
			{
				this.VerificationErrors.Append("performInsert pogas apstrāde aizņēma vairāk nekā 20 sekundes" + Environment.NewLine);
				return false;
			}
		}

		return true;
	}

	public bool WaitElementAppeared(string eltMap)
	{

		if (SelTest.M[eltMap].IsBody()) return false;

		return WaitElementAppeared(SelTest.M[eltMap]);
	}

	public bool WaitElementAppeared(By elt)
	{
		TimeSpan start = new TimeSpan(DateTime.Now.Ticks);
		bool elementAbsent = !IsElementPresent(elt);
		while (elementAbsent)
		{
			if ((new TimeSpan(DateTime.Now.Ticks) - start) < new TimeSpan(0, 0, 10))
				elementAbsent = !IsElementPresent(elt);
			else
			{
				this.VerificationErrors.Append("Warning: element " + elt.ToString() + " has not been visible for more than 10 secs.." + Environment.NewLine);
				return false;
			}
		}

		return true;
	}

	public bool WaitElementHidden(By elt)
	{
		TimeSpan start = new TimeSpan(DateTime.Now.Ticks);
		bool visible = true;
		while (visible)
		{
			// Hidden here means absent, or present but not displayed; FindElement runs a second
			// time for the Displayed check.
			if ((new TimeSpan(DateTime.Now.Ticks) - start) < new TimeSpan(0, 0, 20))
				visible = IsElementPresent(elt) && this.driver.FindElement(elt).Displayed;
			else
			{
				this.VerificationErrors.Append("Elements " + elt.ToString() + " nepazuda 20 sekundes" + Environment.NewLine);
				return false;
			}
		}

		return true;
	}

	public bool WaitElementVisible(By elt)
	{
		TimeSpan start = new TimeSpan(DateTime.Now.Ticks);

		bool hidden = true; int retries = 0;
		while (retries < 4)
		{
			try
			{
				// Up to four attempts, calling driver.Wait(2) after each stale reference. If all
				// of them fail, hidden stays true and the loop below decides.
				hidden = !IsElementPresent(elt) || !this.driver.FindElement(elt).Displayed;
				break;
			}
			catch (StaleElementReferenceException e)
			{
				this.driver.Wait(2);
				retries++;
			}
		}

		while (hidden)
		{
			// This loop swallows any exception and keeps polling until the element is visible or
			// 20 seconds pass.
			try
			{
				if ((new TimeSpan(DateTime.Now.Ticks) - start) >= new TimeSpan(0, 0, 20))
				{
					this.VerificationErrors.Append("performInsert pogas apstrāde aizņēma vairāk nekā 20 sekundes" + Environment.NewLine);
					return false;
				}

				hidden = !IsElementPresent(elt) || !this.driver.FindElement(elt).Displayed;

			}
			catch { }
		}

		return true;
	}

	public bool SwitchToWindowByTitle(string name)
	{
		if (Test.FirstWindowHandle == null) Test.FirstWindowHandle = driver.CurrentWindowHandle;

		// Stops on the first window whose title starts with name. If none matches, the driver
		// stays on the last window tried and ArgumentException is thrown.
		foreach (var handle in driver.WindowHandles)
		{
			driver.SwitchTo().Window(handle);
			if (driver.Title.StartsWith(name))
			{
				return true;
			}
		}

		throw new System.ArgumentException("Logs ar virsrakstu " + name + " netika atrasts");
	}

	public bool SwitchToWindow(By idBy)
	{
		// Text like "By.Name: child" splits into a kind and a value. By.Name switches by handle or
		// name, any other kind treats the value as a title prefix, and text with no colon returns
		// false.
		var txt = idBy.ToString().Split(':');
		if (txt.Length < 2) return false;
		return SwitchToWindow(txt[1].Trim(), (txt[0] != "By.Name"));
	}

	public bool SwitchToWindow(string name, bool nameIsTitle = false)
	{
		if (Test.FirstWindowHandle == null) Test.FirstWindowHandle = driver.CurrentWindowHandle;

		TimeSpan start = new TimeSpan(DateTime.Now.Ticks);
		bool exception = true;
		// Retries any failure with no pause, checking elapsed time against 20 seconds after every
		// attempt.
		while (exception)
		{
			try
			{
				if (nameIsTitle)
					SwitchToWindowByTitle(name);
				else
					driver.SwitchTo().Window(name);

				exception = false;
			}
			catch
			{
				exception = true;
			}

			if ((new TimeSpan(DateTime.Now.Ticks) - start) > new TimeSpan(0, 0, 20))
			{
				this.VerificationErrors.Append("Logs " + name + " neparādijās 20 sekundes" + Environment.NewLine);
				return false;
			}
		}

		return true;
	}

	public bool IsPageUpdating()
	{
		var executor = driver as IJavaScriptExecutor;
		var readyStateObject = executor.ExecuteScript(@"
return document.readyState !== ""complete"";");
		// The script is true while readyState is not complete, and a result that is not Boolean
		// counts as not updating.
		if (readyStateObject is bool)
			return (bool)readyStateObject;
		else
			return false;
	}

	public bool aWait(bool useJavascriptToDetectWhetherUpdateIsInProgress = true)
	{
		if (useJavascriptToDetectWhetherUpdateIsInProgress)
		{
			// Polls with driver.Wait(0.5) after a first driver.Wait(0.2). The other mode waits for
			// the UpdateProgress element to hide if it is present. Both paths return true.
			driver.Wait(0.2);
			while (IsPageUpdating())
			{
				driver.Wait(0.5);
			}
		}

		else if (IsElementPresent(SelTest.M["UpdateProgress"])) WaitElementHidden(SelTest.M["UpdateProgress"]);
		return true;
	}

	public char RandomLetter()
	{
		// Rnd(0, 2) gives 0 or 1 to pick the case. The +1 keeps 'Z' and 'z' reachable because max
		// is exclusive.
		return (Rnd(0, 2) < 1 ? (char)Rnd('A', 'Z' + 1) : (char)Rnd('a', 'z' + 1));
	}
	public Bitmap DownloadImage(By by)
	{
		// A missing src, or any exception (which is printed to the console), yields null.
		try
		{
			var src = driver.FindElement(by).GetAttribute("src");
			if (string.IsNullOrEmpty(src)) return null;
			return DownloadImage(src);

		}
		catch (Exception exp)
		{
			Console.WriteLine(exp.Message);
		}

		return null;
	}

	public Bitmap DownloadImage(string imageUrl)
	{
		try
		{
			if (string.IsNullOrEmpty(imageUrl)) return null;
			WebClient webClient = new WebClient();

			Stream stream = webClient.OpenRead(imageUrl);
			// CopyTo leaves the position at the end, so the copy is rewound to 0 for Bitmap, which
			// keeps this in-memory copy after the network stream closes.
			MemoryStream memory = new MemoryStream();
			stream.CopyTo(memory);
			memory.Position = 0;
			Bitmap result = new Bitmap(memory);

			stream.Flush();
			stream.Close();

			return result;
		}
		catch (Exception exp)
		{
			Console.WriteLine(exp.Message);
		}

		return null;
	}

	public Image GenerateThumbnail(Image original, int percentage)
	{
		if (percentage < 1)
		{
			throw new System.Exception("Thumbnail size must be aat least 1% of the original size");
		}
		// Each side is scaled and rounded: 640x480 at 25 gives 160x120. Values above 100 enlarge
		// the image, and a side that rounds to 0 makes the Bitmap constructor throw.
		Bitmap retVal = new Bitmap(Convert.ToInt32((original.Width * 0.01f) * percentage), Convert.ToInt32((original.Height * 0.01f) * percentage));
		using (Graphics g = Graphics.FromImage(retVal))
		{
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
			g.DrawImage(original, new Rectangle(0, 0, retVal.Width,
			retVal.Height), 0, 0, original.Width, original.Height, GraphicsUnit.Pixel);
			g.Dispose();
		} return retVal;

	}

	public void trigger(string script, IWebElement element)
	{
		((IJavaScriptExecutor)driver).ExecuteScript(script, element);
	}

	public object Trigger(string script)
	{
		return ((IJavaScriptExecutor)driver).ExecuteScript(script);
	}

	public void openTab(string url)
	{
		// 1) create a dummy <a target="_blank">
		string atag = "var d=document,a=d.createElement('a');a.target='_blank';a.href='{0}';a.innerHTML='.';d.body.appendChild(a);return a";
		// string.Format puts the url inside a quoted script literal, so any brace added to the
		// script must be doubled.
		var result = Trigger(string.Format(atag, url));

		// 2) simulate a click on the dummy element
		if (result is IWebElement)
		{
			var a = (IWebElement)result;

			// Clicking the target=_blank anchor opens a new window, and the anchor is then
			// removed. A result that is not an element returns without switching.
			a.Click();
			trigger("var a=arguments[0];a.parentNode.removeChild(a);", a);
		}

		else
		{
			return;
		}

		switchWindow();
	}

	public void switchWindow()
	{
		var wnds = driver.WindowHandles;

		var current = driver.CurrentWindowHandle;

		// Switches to each handle other than the current one in order and ends on the last of
		// them; with two windows that is the other one.
		foreach (var item in wnds)
		{
			if (item != current) driver.SwitchTo().Window(item);
		}
	}

}
