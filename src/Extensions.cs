/*
 * Selenium WebDriver helpers for typing into fields, clicking with retries, waiting for an element
 * to appear or disappear, and switching windows. Overloads taking a string pass SelTest.M[name] on
 * to the By overload. The retry helpers change the driver's implicit wait, which stays in effect
 * for later lookups. The window helpers store the first window handle in Test.FirstWindowHandle on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OpenQA.Selenium;

public static class Extensions
{
    public static string ToPadded2Num(this int i)
    {
        // Only 0 to 9 get a leading zero: 7 gives "07", 12 gives "12" and -3 stays "-3".
        if (i > -1 && i < 10)
            return "0" + i;
        return i.ToString();
    }

    public static bool TextOverWrite(this IWebElement element, string text)
    {
        try
        {
            element.Click();
            element.Clear();
            element.SendKeys(text);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static IWebElement F(this IWebDriver driver, string alias)
    {
        if (alias == null)
            return null;
        return driver.FindElement(CharityScraper.SelTest.M[alias]);
    }

    public static ReadOnlyCollection<IWebElement> Fs(this IWebDriver driver, string alias)
    {
        if (alias == null)
            return null;
        return driver.FindElements(CharityScraper.SelTest.M[alias]);
    }

    public static bool IsBody(this By b)
    {
        // Compares the selector's text form, so By.CssSelector("body") matches but
        // By.TagName("body") does not.
        return b.ToString().Equals("By.CssSelector: body");
    }

    public static bool TextOverWrite(this IWebDriver driver, string byMap, string text)
    {
        return TextOverWrite(driver, CharityScraper.SelTest.M[byMap], text);
    }

    public static bool TextOverWrite(this IWebDriver driver, By by, string text)
    {
        ReadOnlyCollection<IWebElement> elements = driver.FindElements(by);
        DateTime started = DateTime.Now;
        // Maps each element position to whether text still has to be written there, so after a
        // stale reference the list is re-queried and filled positions are skipped. If the re-query
        // finds more elements than the first query, the extra position has no entry and the lookup
        // failure returns false.
        Dictionary<int, bool> pending = new Dictionary<int, bool>(elements.Count);
        for (int n = 0; n < elements.Count; n++)
            pending.Add(n, true);

        bool retry = true;
        while (retry)
        {
            retry = false;
            elements = driver.FindElements(by);
            for (int r = 0; r < elements.Count; r++)
            {
                // One 22-second budget covers all retries; it is checked per element, so exceeding
                // it returns false even after some fields were filled.
                if (DateTime.Now - started > new TimeSpan(0, 0, 22))
                    return false;
                try
                {
                    if (pending[r])
                    {
                        IWebElement element = elements[r];
                        element.Click();
                        element.Clear();
                        element.SendKeys(text);
                        pending[r] = false;
                    }
                }
                catch (StaleElementReferenceException)
                {
                    // Break out and re-query from position 0, relying on pending to skip finished
                    // positions.
                    retry = true;
                    break;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        // Also reached at once when nothing matches, so an absent field counts as success.
        return true;
    }

    public static void ClickImplicit(this IWebDriver driver, string selectorMap)
    {
        ClickImplicit(driver, CharityScraper.SelTest.M[selectorMap]);
    }

    public static void ClickImplicit(this IWebDriver driver, By selector)
    {
        // At most four tries: a stale element retries at once, and an invisible one first sets the
        // implicit wait to 1 second. Any other exception, such as a missing element, propagates.
        // If all four tries fail, the method returns without clicking.
        for (int attempt = 0; attempt < 4; attempt++)
        {
            try
            {
                driver.FindElement(selector).Click();
                return;
            }
            catch (StaleElementReferenceException)
            {
            }
            catch (ElementNotVisibleException)
            {
                driver.Manage().Timeouts().ImplicitWait = new TimeSpan(0, 0, 1);
            }
        }
    }

    public static void ClickImplicit(this IWebDriver driver, string selectorMap, int index)
    {
        ClickImplicit(driver, CharityScraper.SelTest.M[selectorMap], index);
    }

    public static void ClickImplicit(this IWebDriver driver, By selector, int index)
    {
        // A negative index selects the last match; it is recomputed on each try because the count
        // can change, e.g. -1 with three matches clicks position 2.
        bool fromEnd = index < 0;
        for (int attempt = 0; attempt < 4; attempt++)
        {
            try
            {
                ReadOnlyCollection<IWebElement> elements = driver.FindElements(selector);
                if (fromEnd)
                    index = elements.Count - 1;
                if (elements.Count <= index || elements.Count == 0)
                {
                    // Only sets a 5-second implicit wait for the following lookups; it does not
                    // pause here, and the wait stays on the driver.
                    Wait(driver, 5d);
                    continue;
                }
                driver.FindElements(selector)[index].Click();
                return;
            }
            catch (StaleElementReferenceException)
            {
            }
            catch (ElementNotVisibleException)
            {
                driver.Manage().Timeouts().ImplicitWait = new TimeSpan(0, 0, 1);
            }
        }
    }

    public static void ClickUntilVisible(this IWebDriver driver, string selectorMap, string referenceSelectorMap)
    {
        ClickUntilVisible(driver, CharityScraper.SelTest.M[selectorMap], CharityScraper.SelTest.M[referenceSelectorMap]);
    }

    public static void ClickUntilVisible(this IWebDriver driver, By selector, By referenceSelector)
    {
        DateTime started = DateTime.Now;
        while (true)
        {
            // The 500 ms implicit wait paces the loop, since each lookup of an absent element
            // waits that long before throwing.
            driver.Manage().Timeouts().ImplicitWait = TimeSpan.FromMilliseconds(500d);
            try
            {
                if (driver.FindElement(referenceSelector).Displayed)
                    return;
                driver.FindElement(selector).Click();
            }
            catch (Exception)
            {
            }
            if (DateTime.Now - started > new TimeSpan(0, 0, 20))
            {
                throw new ArgumentException("neizdevās sagaidīt elementa " + referenceSelector.ToString() + " parādīšanos 20 sekundes");
            }
        }
    }

    public static void ClickUntilInVisible(this IWebDriver driver, string selectorMap, string referenceSelectorMap)
    {
        ClickUntilInVisible(driver, CharityScraper.SelTest.M[selectorMap], CharityScraper.SelTest.M[referenceSelectorMap]);
    }

    public static void ClickUntilInVisible(this IWebDriver driver, By selector, By referenceSelector)
    {
        DateTime started = DateTime.Now;
        while (true)
        {
            driver.Manage().Timeouts().ImplicitWait = TimeSpan.FromMilliseconds(500d);
            try
            {
                // A reference element that cannot be found throws and is swallowed, so removal
                // from the page does not end the loop; only a present but undisplayed element
                // does.
                if (!driver.FindElement(referenceSelector).Displayed)
                    return;
                driver.FindElement(selector).Click();
            }
            catch (Exception)
            {
            }
            if (DateTime.Now - started > new TimeSpan(0, 0, 20))
            {
                throw new ArgumentException("neizdevās sagaidīt elementa " + referenceSelector.ToString() + " pazušanu 20 sekundes");
            }
        }
    }

    public static ITimeouts Wait(this IWebDriver dr, double seconds)
    {
        ITimeouts timeouts = dr.Manage().Timeouts();
        // Changes the implicit wait for every later lookup on this driver, not just the next, and
        // returns the timeouts object for chaining.
        timeouts.ImplicitWait = TimeSpan.FromSeconds(seconds);
        return timeouts;
    }

    public static IWebDriver ContentFrame(this ITargetLocator loc)
    {
        // The first call records the current window as the main one; later calls switch back to
        // it, and DefaultContent leaves any frame.
        if (CharityScraper.Test.FirstWindowHandle == null)
            CharityScraper.Test.FirstWindowHandle = loc.DefaultContent().CurrentWindowHandle;
        loc.Window(CharityScraper.Test.FirstWindowHandle);
        return loc.DefaultContent();
    }

    public static IWebDriver NewTab(this ITargetLocator loc)
    {
        if (CharityScraper.Test.FirstWindowHandle == null)
            CharityScraper.Test.FirstWindowHandle = loc.DefaultContent().CurrentWindowHandle;
        // Switches to the second entry in WindowHandles; with a single window the index is out of
        // range and this throws.
        loc.Window(loc.DefaultContent().WindowHandles[1]);
        return loc.DefaultContent();
    }

    public static IWebDriver MainMenu(this ITargetLocator loc)
    {
        if (CharityScraper.Test.FirstWindowHandle == null)
            CharityScraper.Test.FirstWindowHandle = loc.DefaultContent().CurrentWindowHandle;
        loc.Window(CharityScraper.Test.FirstWindowHandle);
        return loc.DefaultContent();
    }

    public static void RunClassMethod(this Form form, Type type, MethodInfo method, params object[] parameters)
    {
        object instance = Activator.CreateInstance(type);
        // With no arguments, passes one null per declared parameter, and value-type parameters
        // then receive their defaults; the type needs a public parameterless constructor.
        if (parameters == null || parameters.Length == 0)
            parameters = new object[method.GetParameters().Count()];
        method.Invoke(instance, parameters);
    }
}
