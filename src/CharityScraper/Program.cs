/*
 * Makes sure the Access database file exists in the working directory by copying its template,
 * then runs the CharityScrape form.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace CharityScraper
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			try
			{
				if (!File.Exists("Database11.accdb"))
					File.Copy("Database11_template.accdb", "Database11.accdb");
			}
			catch
			{
				// A failed copy, such as a missing template, only shows this notice, and startup
				// goes on.
				MessageBox.Show("For this program to work correctly, please copy Database11_template to Database11!");
			}
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new CharityScrape());
		}
	}
}
