// Stand-in for the Windows Phone build's XAML step: each page's XAML gives its named fields and
// an InitializeComponent that loads the XAML and looks those names up.
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace XamlBuild
{
	/// <summary>
	/// Unlike the generated InitializeComponent of the Windows Phone build, which returns at once
	/// once its content is loaded, the one written here has no such guard, so each call loads the
	/// XAML again.
	/// </summary>
	[Generator]
	public sealed class XamlPageGenerator : IIncrementalGenerator
	{
		static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
		// The CLR namespaces behind XAML's default (presentation) namespace.
		static readonly string[] presentation = { "System.Windows", "System.Windows.Controls", "System.Windows.Media.Animation" };

		public void Initialize(IncrementalGeneratorInitializationContext context)
		{
			var pages = context.AdditionalTextsProvider
				.Where(file => file.Path.EndsWith(".xaml"))
				.Combine(context.AnalyzerConfigOptionsProvider)
				.Combine(context.CompilationProvider.Select((compilation, _) => compilation.AssemblyName));
			context.RegisterSourceOutput(pages, (output, page) =>
			{
				AdditionalText file = page.Left.Left;
				page.Left.Right.GlobalOptions.TryGetValue("build_property.ProjectDir", out string projectDir);
				XElement root = XElement.Parse(file.GetText().ToString());
				string className = root.Attribute(x + "Class").Value;
				int dot = className.LastIndexOf('.');
				var named = root.Descendants().Where(element => element.Attribute(x + "Name") != null)
					.Select(element => new { Type = element.Name.LocalName, Name = element.Attribute(x + "Name").Value }).ToList();
				var code = new StringBuilder();
				foreach (string clrNamespace in presentation.Concat(root.Attributes()
					.Where(a => a.IsNamespaceDeclaration && a.Value.StartsWith("clr-namespace:"))
					.Select(a => a.Value.Substring("clr-namespace:".Length).Split(';')[0])).Distinct())
				{
					code.AppendLine("using " + clrNamespace + ";");
				}
				code.AppendLine("namespace " + className.Substring(0, dot) + "\n{\n\tpartial class " + className.Substring(dot + 1) + "\n\t{");
				foreach (var element in named)
				{
					code.AppendLine("\t\tinternal " + element.Type + " " + element.Name + ";");
				}
				string uri = "/" + page.Right + ";component/" + file.Path.Substring(projectDir.Length).Replace('\\', '/');
				code.AppendLine("\n\t\tpublic void InitializeComponent()\n\t\t{");
				code.AppendLine("\t\t\tApplication.LoadComponent(this, new System.Uri(\"" + uri + "\", System.UriKind.Relative));");
				foreach (var element in named)
				{
					code.AppendLine("\t\t\t" + element.Name + " = (" + element.Type + ")FindName(\"" + element.Name + "\");");
				}
				code.AppendLine("\t\t}\n\t}\n}");
				output.AddSource(className + ".g.cs", code.ToString());
			});
		}
	}
}
