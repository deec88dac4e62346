/*
 * A WPF user control that opens the Win32 color dialog (ChooseColorA from comdlg32) when clicked
 * and keeps the chosen color in SelectedColor. Show passes the current color into the dialog,
 * reads the dialog's COLORREF back and converts between the two forms with ToColorRef and
 * FromColorRef. Setting SelectedColor notifies both that property and the derived SelectedColorUI
 * brush, and then OnColorChanged fires. A 64-byte unmanaged buffer for the dialog's custom colors
 * is allocated on first use, reused by later calls and released by Dispose.
 */
using com.garvilin.Common.IO;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Ink;

namespace com.garvilin.Common.UI.WPF {
	/// <summary>
	/// ColorPicker.xaml の相互作用ロジック
	/// </summary>
	public partial class ColorPicker : UserControl, INotifyPropertyChanged {

		public delegate void ColorChanged(Primitive.Color color);

		private Primitive.Color _selectedColor;

		public ColorChanged OnColorChanged;

		[DllImport("comdlg32.dll", EntryPoint = "ChooseColorA")]
		public static extern int ChooseColorA(ref CHOOSECOLOR lpcc);

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Mirrors the Win32 CHOOSECOLOR structure field by field. Show sets lStructSize from
		/// Marshal.SizeOf before the call.
		/// </summary>
		public struct CHOOSECOLOR {
			public int lStructSize;
			public IntPtr hwndOwner;
			public IntPtr hInstance;
			public int rgbResult;
			public IntPtr lpCustColors;
			public int Flags;
			public IntPtr lCustData;
			public IntPtr lpfnHook;
			public IntPtr lpTemplateName;
		}

		static int CC_FULLOPEN = 0x00000002;
		static int CC_RGBINIT = 0x00000001;

		IntPtr _rgb = IntPtr.Zero;

		public ColorPicker() {
			InitializeComponent();
			_root.DataContext = this;
		}

		void OnPickColor(Object sender, MouseButtonEventArgs e) {
			Show(Application.Current.MainWindow);
		}

		public Primitive.Color SelectedColor {
			get { return _selectedColor; }
			set {
				_selectedColor = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedColor"));
				// SelectedColorUI has no storage of its own, so its change is announced here
				// whenever its source changes.
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedColorUI"));
			}
		}

		public Brush SelectedColorUI {
			get {
				// A null color yields no brush. Otherwise alpha is forced to 255, so the brush is
				// always opaque.
				if (SelectedColor == null) { return null; }
				return new SolidColorBrush(new System.Windows.Media.Color() {
					R = SelectedColor.R,
					G = SelectedColor.G,
					B = SelectedColor.B,
					A = 255
				});
			}
		}

		public bool Show(Window w) {
			IntPtr hWndSrc = (PresentationSource.FromVisual(w) as HwndSource).Handle;
			if (_rgb == IntPtr.Zero) {
				// 64 bytes hold the 16 four-byte COLORREF entries the dialog uses for its custom
				// palette. Keeping the buffer lets custom colors carry over between openings.
				_rgb = Marshal.AllocCoTaskMem(64);
			}

			CHOOSECOLOR cc = new CHOOSECOLOR() {
				hwndOwner = hWndSrc,   //オーナーウィンドウのハンドル。ダイアログがオープン中はオーナーウィンドウは操作不能になる。Win32API FindWindowで取得できる。
				hInstance = IntPtr.Zero,
				rgbResult = SelectedColor == null ? 0 : ToColorRef(SelectedColor),   //ダイアログで選択された色。初期色はここでわたす
				lpCustColors = _rgb,  //ユーザカスタムパレットへのポインタ。RGBQUAD構造体(w32api)の配列でなければならないようです。for namespaces are System.Runtime.InteropServices.ComTypesとあったので。
				Flags = CC_FULLOPEN | CC_RGBINIT,   //CC_FULLOPENはフルオープンで開く。CC_SOLIDCOLORを指定するとパレットに無い色が選択できなくなる。CC_RGBINITはrgbResultで指定された色を初期色とする。
				lCustData = IntPtr.Zero,
				lpfnHook = IntPtr.Zero,
				lpTemplateName = IntPtr.Zero
			};
			cc.lStructSize = Marshal.SizeOf(cc);
			int result = ChooseColorA(ref cc);

			SelectedColor = FromColorRef(cc.rgbResult);
			OnColorChanged?.Invoke(SelectedColor);
			// True when ChooseColorA returned nonzero.
			return result != 0;
		}

		public void Dispose() {
			Marshal.FreeCoTaskMem(_rgb);
		}

		private int ToColorRef(Primitive.Color color) {
			// A COLORREF keeps red in the low byte, then green, then blue. For example, R=0x12,
			// G=0x34, B=0x56 gives 0x563412.
			return (color.R) + (color.G << 8) + (color.B << 16);
		}

		private Primitive.Color FromColorRef(int color) {
			// The inverse of ToColorRef: 0x563412 gives back R=0x12, G=0x34, B=0x56, and the top
			// byte is dropped.
			return new Primitive.Color((byte)((color) & 0xff), (byte)((color >> 8) & 0xff), (byte)((color >> 16) & 0xff));
		}
	}
}
