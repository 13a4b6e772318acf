using System.Windows;
using System.Windows.Forms.Integration;
using Cognex.Vision;
using Cognex.Vision.Display;
using CogDisplay                        = Cognex.Vision.Display.DisplayControl;
using CogDisplayMouseWheelModeConstants = Cognex.Vision.Display.DisplayMouseWheelModeConstants;
using WinFormsControl                   = System.Windows.Forms.Control;
using WpfUserControl                    = System.Windows.Controls.UserControl;

namespace QuickBuild.Prototyping.Views
{
  /// <summary>
  ///     A CogDisplay control that renders the IImage object passed to the Image property.
  /// </summary>
  internal class DisplayControl : WpfUserControl
  {
    #region Private Member Variables

    // Instantiate the CogDisplay control that represents the pure WinForms version of the CogDisplay control.
    private readonly CogDisplay _display = new CogDisplay();
    // Instantiate the WindowsFormsHost that allows the pure WinForms version of the CogDisplay control to be hosted on a WPF form
    private readonly WindowsFormsHost _host = new WindowsFormsHost();
    #endregion Private Member Variables

    #region Public Constructors
    /// <summary>
    ///     Instantiates a new instance of the <see cref="DisplayControl" /> class.
    /// </summary>
    public DisplayControl()
    {
      // Add the CogDisplay control to the WindowsFormsHost object
      _host.Child = _display;
      // Add the WindowsFormsHost object to the content of the WPF Control
      Content = _host;
      // Force the control to be created...due to ATK structure this is necessary to prevent unhandled exceptions during child control load
      _display.CreateControl();
      // Verify that the control was created before attempting to adjust properties...typically this would only happen if COM is un-registered or other severe system issue
      if (_display.Created)
      {
        // No scroll bar
        _display.HorizontalScrollBar = false;
        // These defaults are applied only if the control was created, and the dependency property
        // defaults of false match them.
        _display.VerticalScrollBar   = false;
        // No popup menu
        _display.PopupMenu = false;
        // Use zooming on mouse wheel.
        _display.MouseWheelMode = CogDisplayMouseWheelModeConstants.Zoom;
      }
    }
    #endregion Public Constructors

    #region Properties

    // Declare the accessor for the "Image" property
    public IImage Image
    {
      // Setting Image goes through ImagePropertyCallback, which pushes the image into the hosted
      // display and refits it.
      get => (IImage)GetValue(ImageProperty);
      set => SetValue(ImageProperty, value);
    }

    /// <summary>
    /// Each bool property mirrors one setting of the hosted display; only changes reach it, so the
    /// constructor values hold until a value differs from false.
    /// </summary>
    public bool HorizontalScrollBar
    {
      get => (bool)GetValue(HorizontalScrollBarProperty);
      set => SetValue(HorizontalScrollBarProperty, value);
    }

    public bool VerticalScrollBar
    {
      get => (bool)GetValue(VerticalScrollBarProperty);
      set => SetValue(VerticalScrollBarProperty, value);
    }

    public bool PopupMenu
    {
      get => (bool)GetValue(PopupMenuProperty);
      set => SetValue(PopupMenuProperty, value);
    }
    #endregion Properties

    #region Dependency Property Declaration
    // Register the "Image" property as a WPF XAML compliant property (i.e. this now becomes an attribute of this object in the XAML)
    public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(IImage), typeof(DisplayControl), new PropertyMetadata(null, ImagePropertyCallback));

    // Register the horizontal scroll bar as a WPF XAML compliant property (i.e. this now becomes an attribute of this object in the XAML).  Default is false.
    public static readonly DependencyProperty HorizontalScrollBarProperty = DependencyProperty.Register("HorizontalScrollBar", typeof(bool), typeof(DisplayControl), new PropertyMetadata(false, HorizontalScrollBarPropertyChangedCallback));

    // Register the vertical scroll bar as a WPF XAML compliant property (i.e. this now becomes an attribute of this object in the XAML).  Default is false.
    public static readonly DependencyProperty VerticalScrollBarProperty = DependencyProperty.Register("VerticalScrollBar", typeof(bool), typeof(DisplayControl), new PropertyMetadata(false, VerticalScrollBarPropertyChangedCallback));

    // Register the popup menu as a WPF XAML compliant property (i.e. this now becomes an attribute of this object in the XAML).  Default is false.
    public static readonly DependencyProperty PopupMenuProperty = DependencyProperty.Register("PopupMenu", typeof(bool), typeof(DisplayControl), new PropertyMetadata(false, PopupMenuPropertyChangedCallback));
    #endregion Dependency Property Declaration

    #region Callbacks to keep the Dependency Property and the private member variables in synch

    /// <summary>
    ///     Image change event callback.
    /// </summary>
    /// <param name="d">The dependency object.</param>
    /// <param name="e">The dependency property change event arguments.</param>
    private static void ImagePropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Render the image
      ((DisplayControl)d).DisplayImage((IImage)e.NewValue);
    }

    private static void HorizontalScrollBarPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // update the setting for the display
      ((DisplayControl)d)._display.HorizontalScrollBar = (bool)e.NewValue;
    }

    private static void VerticalScrollBarPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // update the setting for the display
      ((DisplayControl)d)._display.VerticalScrollBar = (bool)e.NewValue;
    }

    /// <summary>
    /// Keeps PopupMenu in step with the hosted display's popup menu setting.
    /// </summary>
    private static void PopupMenuPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // update the setting for the display
      ((DisplayControl)d)._display.PopupMenu = (bool)e.NewValue;
    }
    #endregion Callbacks to keep the Dependency Property and the private member variables in synch

    #region Private Methods

    /// <summary>
    ///     Displays the image.
    /// </summary>
    /// <param name="image">The image.</param>
    private void DisplayImage(IImage image)
    {
      // A null image also passes through to the display and is fitted.
      _display.Image = image;
      // Refits the view each time a new image is set, so any zoom from the mouse wheel is lost.
      _display.Fit(false);
    }

    #endregion Private Methods
  }
}
