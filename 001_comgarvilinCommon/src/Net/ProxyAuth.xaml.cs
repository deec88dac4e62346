/*
 * Shows a popup asking for proxy credentials: an ID held as a plain string and a password kept in
 * a password box. Typing in either field raises a change notice for IsCheck on the UI dispatcher,
 * so bound controls can re-read whether both are filled. Show focuses the ID field when it is
 * empty, else the password; OK closes with 1, Cancel or Escape with 0.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using com.garvilin.Common.UI;

namespace com.garvilin.Common.Net
{
	public partial class ProxyAuth:CustomPopup, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public string Message{ get;set; }
		public string ID{ get;set; }
		public string Password{ get{ return _password.Password;} set{ _password.Password=value; } }

		public bool IsCheck{
			get {
				if (string.IsNullOrEmpty(ID))
					return false;
				if (_password.SecurePassword.Length == 0)
					return false;
				return true;
			}
		}

		public ProxyAuth()
		{
			InitializeComponent();
			// XAML bindings resolve against this popup's own properties, such as ID and IsCheck.
			this.DataContext=this;
		}

		protected void UpdateProperty()
		{
			// Only IsCheck is announced; ID, Message and Password raise no change notice of their
			// own.
			UIDispatcher.UIDispatch(()=>{ this.PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("IsCheck"));});
		}

		protected void OnTextChanged(object sender, TextChangedEventArgs e){
			UpdateProperty();
		}
		private void OnPasswordChanged(object sender, RoutedEventArgs e){
			UpdateProperty();
		}

		protected void OnOK(object sender, RoutedEventArgs e){
			this.Close(1);
		}

		protected void OnCancel(object sender, RoutedEventArgs e){ 
			this.Close(0);
		}

		public override async Task<int> Show(UIElement owner, PlacementMode placement, LoadCallback OnLoad = null)
		{
			return await base.Show(owner,placement, ()=>{
				this.SetFocus();
				if (String.IsNullOrEmpty(this.ID))
					_id.Focus();
				else
					_password.Focus();
			});
		}
		private void OnKey(object sender, KeyEventArgs e)
		{
			switch(e.Key)
			{
			case Key.Return: 
				// Return with an empty ID or password does nothing, and the key is left unhandled.
				if (IsCheck)
					OnOK(null,null);
				return;
			case Key.Escape: 
				OnCancel(null,null);
				// Marking Escape handled stops the key routing further after the popup closes.
				e.Handled=true;
				return;
			}
		}	
	}
}
