/*
 * Runs one scrape per button click. It gets a driver from DriverHolder for the index picked in the
 * browser list, opens the typed address and waits through Utils. It then lists the text of every
 * element under the "Charity" alias and logs the count, any verification errors or the exception
 * message. Closing the form resets the held driver.
 */
using System;
using System.Text;
using System.Windows.Forms;
using OpenQA.Selenium;

namespace CharityScraper
{
	public partial class CharityScrape : Form
	{
		public CharityScrape()
		{
			InitializeComponent();
			// Index 1 is the second browser entry, the same index the tests open.
			browserComboBox.SelectedIndex = 1;
			addressTextBox.Text = Test.M["StartUrl"];
		}

		private void Log(Level level, string message)
		{
			logListBox.Items.Add(level + ": " + message);
		}

		private void scrapeButton_Click(object sender, EventArgs e)
		{
			// Cleared before the try, so a failed scrape shows an empty list rather than the
			// previous result.
			charitiesListBox.Items.Clear();
			try
			{
				IWebDriver driver = DriverHolder.GetInstance((byte)browserComboBox.SelectedIndex);
				StringBuilder verificationErrors = new StringBuilder();
				driver.Navigate().GoToUrl(addressTextBox.Text);
				new Utils(ref driver, ref verificationErrors).aWait();
				foreach (IWebElement charity in driver.Fs("Charity"))
					charitiesListBox.Items.Add(charity.Text);
				Log(Level.Info, charitiesListBox.Items.Count + " charities found");
				if (verificationErrors.Length > 0)
					Log(Level.Warning, verificationErrors.ToString());
			}
			catch (Exception ex)
			{
				Log(Level.Error, ex.Message);
			}
		}

		private void CharityScrape_FormClosed(object sender, FormClosedEventArgs e)
		{
			DriverHolder.ResetDriver();
		}
	}
}
