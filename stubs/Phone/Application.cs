// Stand-in for the Silverlight runtime's XAML loader behind Application.LoadComponent: it reads the
// page's XAML from the page's assembly and builds its elements, names, events and resources.
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows
{
	public class Application
	{
		static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

		// resourceLocator is "/Assembly;component/path", the path being the XAML's resource name.
		public static void LoadComponent(object component, Uri resourceLocator)
		{
			string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
			using (Stream xaml = Assembly.Load(parts[0]).GetManifestResourceStream(parts[1]))
			{
				Fill(component, XElement.Load(xaml), (FrameworkElement)component);
			}
		}

		// Every element type of the view is one of this stand-in's, found by its name alone.
		static object Create(XElement element, FrameworkElement page)
		{
			object created = Activator.CreateInstance(typeof(Application).Assembly.GetTypes().First(type => type.Name == element.Name.LocalName));
			if (created is Storyboard storyboard)
			{
				storyboard.Scope = page;
			}
			Fill(created, element, page);
			return created;
		}

		static void Fill(object target, XElement element, FrameworkElement page)
		{
			foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != x + "Class"))
			{
				// An attached property such as Storyboard.TargetName is set on the element itself.
				string name = attribute.Name.LocalName.Split('.').Last();
				EventInfo handler = target.GetType().GetEvent(name);
				if (attribute.Name == x + "Name")
				{
					page.names.Add(attribute.Value, target);
				}
				else if (handler != null)
				{
					handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, page, attribute.Value));
				}
				else
				{
					PropertyInfo property = target.GetType().GetProperty(name);
					property.SetValue(target, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
				}
			}
			foreach (XElement child in element.Elements())
			{
				// A property element such as PhoneApplicationPage.Resources holds that property's items.
				string[] name = child.Name.LocalName.Split('.');
				if (name.Length > 1)
				{
					foreach (XElement item in child.Elements())
					{
						Add(target, name[1], Create(item, page));
					}
				}
				else
				{
					Add(target, new[] { "Children", "Items", "Content" }.First(property => target.GetType().GetProperty(property) != null), Create(child, page));
				}
			}
		}

		static void Add(object target, string name, object child)
		{
			PropertyInfo property = target.GetType().GetProperty(name);
			if (property.GetValue(target) is IList items)
			{
				items.Add(child);
			}
			else
			{
				property.SetValue(target, child);
			}
		}
	}
}
