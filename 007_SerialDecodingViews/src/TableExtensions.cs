/*
 * Draws and fills a decoded serial data table whose rows and per-column alignments come from a
 * backend holding display strings and a validity flag per row. The table view paints alternating
 * row stripes behind the content. The delegate builds reusable text cells, colours each row by
 * validity, and recolours rows as the selection moves before passing the new row index to the
 * backend. The custom row view paints the selection with a theme colour and always reports the
 * theme's table background.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Interfaces.Table;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Table.Controls;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
  internal sealed class SerialTableView : NSTableView
  {
    #region Methods (1)

    // Public Methods (1) 

    public override void DrawBackground(CGRect clipRect)
    {
      base.DrawBackground(clipRect);
      // Stripes are painted only when the clip starts at or below the table's origin; otherwise
      // just the base background is drawn.
      if (clipRect.Y >= 0)
      {
        NSColor evenRowColor = ThemeColorExtensions.ToNSColor(Backgrounds.SerialDecoding_Table_Evenrow);
        NSColor oddRowColor = ThemeColorExtensions.ToNSColor(Backgrounds.SerialDecoding_Table_Oddrow);
        // The stripe pitch includes the spacing between rows. With RowHeight 17 and spacing 3 the
        // pitch is 20, so a clip at Y 45 and height 30 gives row 2 at Y 40, then row 3 at Y 60,
        // and the loop stops at Y 80.
        nfloat rowHeight = RowHeight + IntercellSpacing.Height;
        CGRect rect = default;
        rect.X = 0;
        // Stripes start at X 0 and reach the clip's right edge, so they cover the whole visible
        // width.
        rect.Width = clipRect.GetMaxX();
        rect.Height = rowHeight;
        // Row parity counts from table row zero: the first stripe is the row the clip rectangle
        // starts in.
        int row = (int)(clipRect.Y / rowHeight);
        rect.Y = (rowHeight) * row;
        while (rect.Y < clipRect.GetMaxY())
        {
          if (row % 2 == 0)
            evenRowColor.SetFill();
          else
            oddRowColor.SetFill();
          NSBezierPath.FromRect(rect).Fill();

          row += 1;
          // The rectangles sit at absolute multiples of the pitch.
          rect.Y = (rowHeight) * row;
        }
      }
    }

    #endregion Methods
  }

  public class SerialTableDelegate : NSTableViewDelegate
  {
    #region Fields (3) 

    private const string ItemIdentifier = @"ItemCell";
    private readonly MacTableBackend _parent;
    private readonly SerialDecodingTableViewModel _viewModel;
    /// <summary>
    /// Set by every ProcessSelectionChange call and cleared by SelectionDidChange, so a change
    /// already handled while the selection was changing is not handled a second time when it
    /// completes.
    /// </summary>
    private bool _manualSelectionChange;
    private int _fontSize;

    public int FontSize
    {
      get { return _fontSize; }
      set
      {
        _fontSize = value;
      }
    }
    /// <summary>
    /// Row whose text was last given the selected colour; -1 means no row has been recoloured yet.
    /// </summary>
    private nint _lastSelectedRow = -1;
    #endregion Fields

    #region Constructors (1) 

    public SerialTableDelegate(MacTableBackend parent, int fontSize, SerialDecodingTableViewModel viewModel)
    {
      _viewModel = viewModel;
      _parent = parent;
      FontSize = fontSize;
    }

    #endregion Constructors

    #region Methods (5) 

    /// <summary>
    /// Override the <see cref="SelectionDidChange" /> method to get a callback for when the selection has changed.
    /// </summary>
    /// <param name="notification"></param>
    public override void SelectionDidChange(NSNotification notification)
    {
      if (!_manualSelectionChange)
      {
        ProcessSelectionChange(notification);
      }

      _manualSelectionChange = false;
    }

    public override void SelectionIsChanging(NSNotification notification)
    {
      ProcessSelectionChange(notification);
    }

    private void ProcessSelectionChange(NSNotification notification)
    {
      // The flag is set before any early return, so the following SelectionDidChange still skips
      // its own pass.
      _manualSelectionChange = true;
      var tableView = notification.Object as NSTableView;
      if (tableView == null)
      {
        return;
      }

      // The previous row gets the normal colour back only if its index is still within the
      // backend's rows. Passing false means an off-screen row view is not created; it will be
      // coloured anew when it is next requested.
      if (_lastSelectedRow >= 0)
      {
        if (_lastSelectedRow < _parent.Rows.Length)
        {
          var lastRowView = tableView.GetRowView(_lastSelectedRow, false);
          if (lastRowView != null)
          {
            var subviews = lastRowView.Subviews;
            for (var i = 0; i < subviews.Length; i += 1)
            {
              var textView = subviews[i] as NSTextField;
              if (textView != null)
              {
                // Invalid rows keep their error colour both here and when selected.
                if (_parent.Rows[_lastSelectedRow].IsValid)
                {
                  textView.TextColor = ThemeColorExtensions.ToNSColor(Tables.SerialDecoding_FontsColors_Normal);
                }
              }
            }
          }
        }
      }

      if (tableView.SelectedRow < 0)
      {
        // With no selection, the last selected row and the backend are left unchanged.
        return;
      }

      var rowView = tableView.GetRowView(tableView.SelectedRow, true);
      if (rowView != null)
      {
        var subviews = rowView.Subviews;
        for (var i = 0; i < subviews.Length; i += 1)
        {
          var textView = subviews[i] as NSTextField;
          if (textView != null)
          {
            if (_parent.Rows[tableView.SelectedRow].IsValid)
            {
              textView.TextColor = ThemeColorExtensions.ToNSColor(Tables.SerialDecoding_FontsColors_Selected);
            }
          }
        }
      }
      _lastSelectedRow = tableView.SelectedRow;
      _parent.OnSelectedRowChanged(tableView.SelectedRow);
    }

    /// <summary>
    /// Called by the system whenever view-based cell views are requested. <see href="https://developer.xamarin.com/api/member/AppKit.NSTableViewDelegate.GetViewForItem/p/AppKit.NSTableView/AppKit.NSTableColumn/System.nint/"/>
    /// </summary>
    /// <returns>The view for item.</returns>
    /// <param name="tableView">Table view.</param>
    /// <param name="tableColumn">Table column.</param>
    /// <param name="rowIndex">Row index.</param>
    public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint rowIndex)
    {
      // Every column uses the same identifier, so a recycled text field from any column can be
      // reused for any cell.
      NSTextField result = tableView.MakeView(ItemIdentifier, this) as NSTextField;
      if (result == null)
      {
        // Create a new NSTextField to render the text and assign it a unique identifier
        result = new NSTextField
        {
          Cell = new CenteredTextCell(),
          Selectable = false,
          Editable = false,
          UsesSingleLineMode = false,
          Identifier = ItemIdentifier
        };
      }

      // The font family of the field is kept and only its size is replaced by the current
      // FontSize, so changes to FontSize apply to cells as they are next requested.
      result.Font = NSFont.FromFontName(result.Font.FontName, FontSize);

      var item = _parent.Rows[(int)rowIndex];
      // The column is found by matching identifiers. If no column matches, index 0 is used for
      // both the alignment and the cell text.
      var columnIndex = 0;
      for (var i = 0; i < tableView.TableColumns().Length;i++)
      {
        if (tableView.TableColumns()[i].Identifier == tableColumn.Identifier)
        {
          columnIndex = i;
          break;
        }
      }

      // Convert to NSTextAlignment before assign
      result.Alignment = TextAlign(_parent.ColumnAlignments[columnIndex]);
      result.Bordered = false;
      var sDisplay = item.Cells[columnIndex];
      result.StringValue = sDisplay;
      // Only the normal or error colour is set here. The selected colour is applied afterwards by
      // ProcessSelectionChange.
      result.TextColor = item.IsValid ? ThemeColorExtensions.ToNSColor(Tables.SerialDecoding_FontsColors_Normal) : ThemeColorExtensions.ToNSColor(Tables.SerialDecoding_FontsColors_Error);
      return result;
    }

    private NSTextAlignment TextAlign(TextAlignment input)
    {
      switch (input)
      {
        case TextAlignment.Center: return NSTextAlignment.Center;
        case TextAlignment.Left: return NSTextAlignment.Left;
        case TextAlignment.Right: return NSTextAlignment.Right;
        case TextAlignment.Justified: return NSTextAlignment.Justified;
        // Any alignment without a matching case falls back to the natural alignment for the text
        // direction.
        default: return NSTextAlignment.Natural;
      }
    }

    public override NSTableRowView CoreGetRowView(NSTableView tableView, nint rowIndex)
    {
      // Row views are reused under the identifier "row"; a new highlighting row view is created
      // only when none is free.
      var result = tableView.MakeView("row", this);
      if (result == null)
      {
        result = new HighlightedRowView()
        {
          Identifier = "row"
        };
      }

      return result as NSTableRowView;
    }

    #endregion Methods
  }

  internal sealed class HighlightedRowView : NSTableRowView
  {
    #region Methods (1) 

    // Public Methods (1) 

    public override void DrawSelection(CGRect dirtyRect)
    {
      // The None style draws no selection. Every other style fills and outlines the dirty area
      // with the theme's selection colour.
      switch (SelectionHighlightStyle)
      {
        case NSTableViewSelectionHighlightStyle.None:
          return;
        case NSTableViewSelectionHighlightStyle.Regular:
        default:
          var pickedColour = ThemeColorExtensions.ToNSColor(Backgrounds.SerialDecoding_Table_Selected);
          pickedColour.SetFill();
          pickedColour.SetStroke();
          break;
      }

      {
        var selectionPath = NSBezierPath.FromRect(dirtyRect);
        selectionPath.Fill();
        selectionPath.Stroke();
      }
    }
    /// <summary>
    /// The getter always returns the theme's table background, and assigned values are discarded,
    /// so callers cannot change the row background.
    /// </summary>
    public override NSColor BackgroundColor
    {
      get
      {
        return ThemeColorExtensions.ToNSColor(Backgrounds.Table_Background);
      }
      set
      {
      }
    }
    #endregion Methods
  };

}
