/*
 * Provides one concrete layout operation list class per kind of editing option, each built by
 * handing its list key to the shared base with null as the base's second argument. The stamp list
 * is the only one that extends initialization: once the base has run, it rewrites the image names
 * of each of its items into embedded resource IDs under the stamp resource prefix.
 */
namespace FENLEDEX.Models.Layout {
  public class StampList : AbstractLayoutOperationList
  {
    /// <summary>
    /// Prefix handed to every conversion of a stamp item's image name, so main, preview and print
    /// images all share one resource location.
    /// </summary>
    private const string StampPath = "FENLEDEX.Resources.Stamp";

    public StampList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }

    /// <summary>
    /// The base initialization must run first, because the conversion walks Items as the base
    /// leaves them after applying any black list keys.
    /// </summary>
    public override void Initialize( System.Collections.Generic.IEnumerable<string> blackListKeys = null ) {
      base.Initialize( blackListKeys );
      ConvertResourcePath();
    }

    /// <summary>
    /// Rewrites the three image name properties of every item in place, so it is invoked only from
    /// Initialize and not from the constructor.
    /// </summary>
    private void ConvertResourcePath() {
      foreach( LayoutSettingItem.LayoutOperationItem item in Items ) {
        // convert all imagename to Resource ID.
        item.ImageName = ConvertToEmbeddedResourceID( item.ImageName, StampPath, null, null );
        // Preview and print images get the same prefix and null arguments as the main image, so
        // all three names stay in one resource form.
        item.PreviewImageName = ConvertToEmbeddedResourceID( item.PreviewImageName, StampPath, null, null );
        item.PrintImageName = ConvertToEmbeddedResourceID( item.PrintImageName, StampPath, null, null );
      }
    }
  }

  /// <summary>
  /// Like each list class after it, adds no members and relies on the base for loading and
  /// initialization.
  /// </summary>
  public class TextList : AbstractLayoutOperationList
  {
    public TextList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class PaintList : AbstractLayoutOperationList
  {
    public PaintList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class FontList : AbstractLayoutOperationList
  {
    public FontList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class TextColorList : AbstractLayoutOperationList
  {
    public TextColorList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class TextBackColorList : AbstractLayoutOperationList
  {
    public TextBackColorList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class TextAlignList : AbstractLayoutOperationList
  {
    public TextAlignList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class TextStyleList : AbstractLayoutOperationList
  {
    public TextStyleList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class PenWidthList : AbstractLayoutOperationList
  {
    public PenWidthList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class PenColorList : AbstractLayoutOperationList
  {
    public PenColorList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class BlurredPenWidthList : AbstractLayoutOperationList
  {
    public BlurredPenWidthList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class BlurredPenColorList : AbstractLayoutOperationList
  {
    public BlurredPenColorList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class EraserList : AbstractLayoutOperationList
  {
    public EraserList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class QrCodeSizeList : AbstractLayoutOperationList
  {
    public QrCodeSizeList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  /// <summary>
  /// The Selected lists follow the same pattern as the option lists above; only the key passed in
  /// tells them apart.
  /// </summary>
  public class SelectedStampList : AbstractLayoutOperationList
  {
    public SelectedStampList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class SelectedTextList : AbstractLayoutOperationList
  {
    public SelectedTextList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class SelectedImageList : AbstractLayoutOperationList
  {
    public SelectedImageList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }

  public class SelectedQrCodeList : AbstractLayoutOperationList
  {
    public SelectedQrCodeList( string listKey, object reserved = null )
      : base( listKey, null )
    {
    }
  }
}
