using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
public sealed class UiStrings
{
  private static ResourceManager resourceMan;
  private static CultureInfo resourceCulture;

  internal UiStrings()
  {
  }

  [EditorBrowsable(EditorBrowsableState.Advanced)]
  public static ResourceManager ResourceManager
  {
    get
    {
      if (object.ReferenceEquals((object) UiStrings.resourceMan, (object) null))
      {
        ResourceManager resourceManager = new ResourceManager(KeyResolver.ar(1932996384), typeof (UiStrings).Assembly);
        UiStrings.resourceMan = resourceManager;
      }
      return UiStrings.resourceMan;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Advanced)]
  public static CultureInfo Culture
  {
    get => UiStrings.resourceCulture;
    set => UiStrings.resourceCulture = value;
  }

  public static string Applications => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996367), UiStrings.resourceCulture);

  public static string BatterySaver => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996378), UiStrings.resourceCulture);

  public static string Calculator => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996585), UiStrings.resourceCulture);

  public static string Calendar => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996550), UiStrings.resourceCulture);

  public static string DataConnection => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996553), UiStrings.resourceCulture);

  public static string EditAppList => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996514), UiStrings.resourceCulture);

  public static string Off => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996528), UiStrings.resourceCulture);

  public static string On => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996486), UiStrings.resourceCulture);

  public static string Phone => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996495), UiStrings.resourceCulture);

  public static string TapHere => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996499), UiStrings.resourceCulture);

  public static string TapOnApp => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996197), UiStrings.resourceCulture);

  public static string TapTwice => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996212), UiStrings.resourceCulture);

  public static string Title => UiStrings.ResourceManager.GetString(KeyResolver.ar(1932996167), UiStrings.resourceCulture);
}
