/*
 * BindableProperty<T> tracks one named property of an INotifyPropertyChanged object. It subscribes
 * to the parent's PropertyChanged, re-raises only changes to that name, and reads the current
 * value by reflection on demand. ReportableAttribute and its subclass carry per-property column
 * settings: a caption looked up through LRS, order, width, flags for resize, edit and sort, and an
 * icon name that ReportableIconManager maps to a bitmap from a fixed table. The remaining
 * attributes are markers with no members.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.LrsSystem;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace QUADATO.Harness.Common.Binding
{
  public class BindableProperty<T>
  {
    public readonly INotifyPropertyChanged Parent;
    public readonly string Property;

    private PropertyInfo _info;

    public BindableProperty(INotifyPropertyChanged parent, string property)
    {
      Parent = parent;
      // Subscribing here means changes are forwarded from construction on; a null parent throws
      // NullReferenceException at this line.
      Parent.PropertyChanged += Parent_PropertyChanged;

      Property = property;
    }
    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged()
    {
      // Raised with this wrapper as sender and the wrapped property's name, not the parent's
      // sender.
      PropertyChanged.Fire(this, Property);
    }

    private void Parent_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Filters out changes to the parent's other properties; string == compares ordinally and
      // case-sensitively, so "name" does not match "Name".
      if (e.PropertyName == Property)
      {
        OnPropertyChanged();
      }
    }

    public T GetData()
    {
      // The PropertyInfo is looked up once on the first read and then cached. It comes from the
      // parent's runtime type, so properties of a derived class are found. If no public property
      // has this name, GetProperty returns null and the next line throws.
      if (_info == null)
      {
        _info = Parent.GetType().GetProperty(Property);
      }
      // The cast throws InvalidCastException when the boxed value is not exactly T; for example,
      // an int property read as BindableProperty<long> fails.
      return (T)_info.GetValue(Parent, null);
    }
  }

  [AttributeUsage(AttributeTargets.Property)]
  public class ReportableAttribute : Attribute
  {
    [global::System.Reflection.Obfuscation]
    public string LRSName { get; set; }

    [global::System.Reflection.Obfuscation]
    public string LRSNamespace { get; set; }

    [global::System.Reflection.Obfuscation]
    public int Order { get; set; }

    [global::System.Reflection.Obfuscation]
    public int Width { get; set; }

    [global::System.Reflection.Obfuscation]
    [System.ComponentModel.DefaultValue(true)]
    public bool AllowResize { get; set; }

    [global::System.Reflection.Obfuscation]
    public bool AllowEditing { get; set; }

    /// <summary>
    /// Sorting is on unless turned off, while AllowEditing keeps the bool default of false.
    /// </summary>
    [global::System.Reflection.Obfuscation]
    public bool AllowSorting { get; set; } = true;

    [global::System.Reflection.Obfuscation]
    public string ColumnImageName { get; set; }

    [global::System.Reflection.Obfuscation]
    public string TooltipLrsName { get; set; }

    [global::System.Reflection.Obfuscation]
    public string TooltipLrsNamespace { get; set; }

    /// <summary>
    /// In case the property name is not the same as what the List column sorts by, use this to define the property
    /// to sort by
    /// </summary>
    [global::System.Reflection.Obfuscation]
    public string SortPropertyName { get; set; }

    public ReportableAttribute()
    {
      // Int32.MaxValue puts attributes without an explicit order after all numbered ones.
      Order = Int32.MaxValue;
      // Assigned explicitly because DefaultValue only describes a default and does not set the
      // property.
      AllowResize = true;
      Width = -1;
    }

    /// <summary>
    /// Chains to the parameterless constructor so Order, AllowResize and Width get their defaults
    /// before the names are set.
    /// </summary>
    public ReportableAttribute(string lrs, string lrsnamespace)
        : this()
    {
      LRSName = lrs;
      LRSNamespace = lrsnamespace;
    }

    public ReportableAttribute(string lrs, string lrsnamespace, int order)
        : this(lrs, lrsnamespace)
    {
      Order = order;
    }

    /// <summary>
    /// Returns null when LRSName is unset. Otherwise it uses the two-argument LRS indexer when no
    /// namespace is given and the three-argument one, namespace first, when one is; LRSName is
    /// passed twice in both calls.
    /// </summary>
    public string GetCaption()
    {
      if (LRSName != null)
      {
        if (LRSNamespace == null)
        {
          return LRS.Instance[LRSName, LRSName];
        }
        return LRS.Instance[LRSNamespace, LRSName, LRSName];
      }
      return null;
    }

    public Bitmap GetColumnImage()
    {
      return ReportableIconManager.GetReportableIcon(ColumnImageName);
    }
  }

  [AttributeUsage(AttributeTargets.Property)]
  public class ReportableTreeAttribute : ReportableAttribute
  {
    [global::System.Reflection.Obfuscation]
    [System.ComponentModel.DefaultValue(false)]
    public bool TreeColumn { get; set; }
  }

  [AttributeUsage(AttributeTargets.Property)]
  public class ReportableVisibleAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Property)]
  public class ReportableCollapsedAttribute : Attribute
  {

  }

  [AttributeUsage(AttributeTargets.Property)]
  public class ReportableRowStyleAttribute : Attribute
  {

  }

  public static class ReportableIconManager
  {
    /// <summary>
    /// Returns an image based on the string parameter provided
    /// </summary>
    /// <param name="imageString">Ex: RapidConnectableObject, RapidConnection, PlaceAccessoryGraphically</param>
    public static Bitmap GetReportableIcon(string imageString)
    {
      // Null, empty and unknown names all yield null instead of throwing; the lookup is
      // case-sensitive.
      if (imageString.IsNotNullOrEmpty() && Images.ContainsKey(imageString))
      {
        return Images[imageString];
      }

      return null;
    }

    /// <summary>
    /// Built once when the type initializes, so every caller gets the same shared Bitmap instances.
    /// The first two resources are converted with ToBitmap and the third is stored as is.
    /// </summary>
    private static readonly Dictionary<string, Bitmap> Images = new Dictionary<string, Bitmap>()
    {
      { "RapidConnectableObject", QUADATO.Harness.Common.Properties.Resources._16_RapidConnector.ToBitmap() },
      { "RapidConnection", QUADATO.Harness.Common.Properties.Resources._16_RapidWire.ToBitmap() },
      { "PlaceAccessoryGraphically", QUADATO.Harness.Common.Properties.Resources._16_PlaceAccessoryGraphically }
    };
  }
}
