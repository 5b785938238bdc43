// Stand-in for the phone's touch screen and display: a typed line becomes touch input on the page,
// and the page is shown as a plain text picture of its named elements.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Microsoft.Phone.Controls
{
	public sealed class TouchScreen
	{
		static readonly string[] shown = { "Header", "Content", "Text", "IsChecked", "IsEnabled", "Opacity", "SelectedIndex", "Items" };
		readonly PhoneApplicationPage page;

		// The phone has navigated to the page: it is on the screen, and Loaded is raised.
		public TouchScreen(PhoneApplicationPage page)
		{
			this.page = page;
			page.RaiseLoaded();
		}

		// tap NAME [INDEX], doubletap NAME, swipe INDEX, drag NAME, lift; an empty line does nothing.
		public void Input(string line)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}
			UIElement element = words[0] == "tap" || words[0] == "doubletap" || words[0] == "drag"
				? page.FindName(words[1]) as UIElement ?? throw new ArgumentException("No element named " + words[1])
				: null;
			switch (words[0])
			{
				case "tap":
					Tap(element, words);
					break;
				case "doubletap":
					element.RaiseDoubleTap();
					break;
				case "swipe":
					Pivot pivot = page.names.Values.OfType<Pivot>().First();
					if (pivot.IsHitTestVisible)
					{
						pivot.SelectedIndex = int.Parse(words[1]);
					}
					break;
				case "drag":
					element.RaiseManipulationStarted();
					break;
				case "lift":
					Touch.Report(TouchAction.Up);
					break;
				default:
					throw new ArgumentException("Unknown input: " + line);
			}
		}

		static void Tap(UIElement element, string[] words)
		{
			if (element is Control control && !control.IsEnabled)
			{
				return;
			}
			if (element is ToggleSwitch toggle)
			{
				toggle.IsChecked = !(toggle.IsChecked ?? false);
			}
			if (element is ListBox list)
			{
				list.SelectedIndex = int.Parse(words[2]);
			}
			if (element is ButtonBase button)
			{
				button.RaiseClick();
			}
			else
			{
				element.RaiseTap();
			}
		}

		// One line a named element: its name, then each property it has that shows.
		public string Picture()
		{
			StringBuilder picture = new StringBuilder();
			foreach (var named in page.names.Where(named => named.Value is UIElement))
			{
				picture.Append(named.Key);
				foreach (PropertyInfo property in shown.Select(name => named.Value.GetType().GetProperty(name)).Where(property => property != null))
				{
					string value = Show(property.GetValue(named.Value));
					if (value != null)
					{
						picture.Append(" " + property.Name + "=" + value);
					}
				}
				picture.AppendLine();
			}
			return picture.ToString();
		}

		// A text block shows its text, a pivot item its header; an element inside another is not
		// shown as a value (it has its own line when it is named).
		static string Show(object value)
		{
			switch (value)
			{
				case TextBlock text:
					return text.Text;
				case PivotItem item:
					return Show(item.Header);
				case IList items:
					return "[" + string.Join(", ", items.Cast<object>().Select(Show)) + "]";
				case UIElement _:
					return null;
				default:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}
	}
}
