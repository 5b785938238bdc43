using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace QuickMenu
{
	/// <summary>
	/// The phone's application database: Applications.xml in the program's folder, one Application
	/// element with its Name, Uri and Image a row.
	/// </summary>
	public static class DatabaseSchema
	{
		/// <summary>
		/// Reads every row; a missing or broken database throws.
		/// </summary>
		public static List<Application> GetDatabaseSchema()
		{
			XElement database = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Applications.xml"));
			return database.Elements("Application").Select(row => new Application(row)).ToList();
		}

		public sealed class Application
		{
			readonly XElement row;

			public Application(XElement row)
			{
				this.row = row;
			}

			public string GetApplicationImage()
			{
				return (string)row.Attribute("Image");
			}

			public void GetPropertiesForUI(out string name, out string uri)
			{
				name = (string)row.Attribute("Name");
				uri = (string)row.Attribute("Uri");
			}
		}
	}
}
