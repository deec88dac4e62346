/*
 * Popup that asks for a proxy ID and password, binds its labels and fields to itself, and reports
 * the outcome through OnClose. Text changes refresh IsCheck on the UI dispatcher, and IsCheck
 * gates the OK action; OK and Cancel both close the popup before calling OnClose with true or
 * false.
 */
namespace com.garvilin.Common.Net
{
using System;
using Xamarin.Forms;
using System.ComponentModel;

using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;

using Xamarin.Forms.Xaml;
using System.Diagnostics.CodeAnalysis;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ProxyAuth : Popup, INotifyPropertyChanged
{
  private string _message = "";
  public delegate void CloseEvent( bool result );
  public CloseEvent OnClose;

  public ProxyAuth()
  {
    InitializeComponent();
    this.BindingContext = this;
  }

  [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
  public string IDLabel { get { return ResourceManager.Instance.GetString( "ID" ); } }
  [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
  public string PasswordLabel { get { return ResourceManager.Instance.GetString( "Password" ); } }
  [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
  public string OKLabel { get { return ResourceManager.Instance.GetString( "OK" ); } }
  [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
  public string CancelLabel { get { return ResourceManager.Instance.GetString( "Cancel" ); } }
  public string Message {
      get { return _message; }
      // Raising the change lets bound views show a new message while the popup is open.
      set { _message = value; OnPropertyChanged("Message"); }
  }

  public string ID { get; set; }
  public string Password { get; set; }
  /// <summary>
  /// True only when both ID and Password are non-empty; an ID with an empty password gives false.
  /// </summary>
  public bool IsCheck {
    get {
      if ( string.IsNullOrEmpty(ID) ) return false;
      if ( string.IsNullOrEmpty(Password) ) return false;
      return true;
    }
  }

  // function
  protected void UpdateProperty()
  {
    // Dispatched through UIDispatcher so bindings update on the UI thread whichever thread changed
    // the text.
    UIDispatcher.UIDispatch( () => OnPropertyChanged( "IsCheck" ));
  }

  protected void OnTextChanged( object sender, EventArgs e )
  {
    UpdateProperty();
  }
  private void OnPasswordChanged(object sender, EventArgs e)
  {
    UpdateProperty();
  }
  protected void OnOK( object sender, EventArgs e )
  {
    // IsOpen is cleared before OnClose runs, so the handler sees the popup already closed.
    IsOpen = false;
    if ( OnClose != null ) OnClose( true );
  }
  protected void OnCancel( object sender, EventArgs e )
  {
    IsOpen = false;
    if ( OnClose != null ) OnClose( false );
  }
  /// <summary>
  /// Returns true when the key was consumed: Enter is consumed even when IsCheck is false and
  /// nothing happens, Escape always cancels, and other keys return false.
  /// </summary>
  public bool OnKey( int key )
  {
    switch ( key ) {
    case IO.KeyCode.Enter: if ( IsCheck ) OnOK( null, null ); return true;
    case IO.KeyCode.Escape: OnCancel( null, null ); return true;
    default: break;
    }
    return false;
  }
}

}
