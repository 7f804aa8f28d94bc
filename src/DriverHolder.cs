/*
 * Keeps one shared WebDriver for the process. GetInstance probes the cached driver by reading its
 * Url; if that throws, the driver is dropped and a new one of the requested type is built, so
 * driverType only matters when no usable driver is cached. ResetDriver closes and disposes the
 * driver and clears the field even when closing throws.
 */
using System;
using System.Diagnostics;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.IE;
using OpenQA.Selenium.Remote;

public static class DriverHolder
{
	private static int ExceptionCount = 0;
	private static IWebDriver _driver = null;
	public static Thread _phantomThread = null;

	public static IWebDriver GetInstance(byte driverType = 1)
	{
		string tmp;
		if (_driver != null)
		{
			try
			{
				tmp = _driver.Url;
			}
			catch (Exception e)
			{
				_driver = null;
				ExceptionCount++;
			}
		}
		if (_driver == null)
		{
			switch (driverType)
			{
				case 4:
					try
					{
						// phantomjs is launched only once, and later rebuilds reconnect to port
						// 8910. The two-second sleep gives the server time to start listening.
						if (_phantomThread == null)
						{
							_phantomThread = new Thread(() =>
							{
								Process.Start(new ProcessStartInfo
								{
									FileName = "phantomjs.exe",
									Arguments = "--webdriver=8910"
								});
							});
							_phantomThread.Start();
							Thread.Sleep(2000);
						}
					}
					finally
					{
						// Because this sits in finally, the remote connection is tried even if
						// starting the thread threw.
						_driver = new RemoteWebDriver(new Uri("http://127.0.0.1:8910/"), DesiredCapabilities.PhantomJS());
					}
					break;
				case 3:
					_driver = new OpenQA.Selenium.Safari.SafariDriver();
					break;
				case 2:
					_driver = new OpenQA.Selenium.Firefox.FirefoxDriver();
					break;
				case 1:
					_driver = new ChromeDriver();
					_driver.Manage().Timeouts().PageLoad = TimeSpan.FromMinutes(20);
					_driver.Manage().Timeouts().AsynchronousJavaScript = TimeSpan.FromMinutes(20);
					break;
				case 0:
				default:
					var options = new InternetExplorerOptions
					{
						InitialBrowserUrl = "about:blank",
						IntroduceInstabilityByIgnoringProtectedModeSettings = true
					};
					_driver = new OpenQA.Selenium.IE.InternetExplorerDriver(options);
					break;
			}
		}
		return _driver;
	}

	public static void ResetDriver()
	{
		if (_driver != null)
		{
			try
			{
				_driver.Close();
				_driver.Dispose();
			}
			finally
			{
				if (_driver != null) _driver = null;
			}
		}
	}
}
