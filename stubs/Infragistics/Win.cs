// Stand-in for the Infragistics Win and Misc types (stubs/Infragistics): the enums, Appearance and the desktop alert component, written from the calls in src/.
using System;
using System.ComponentModel;
using System.Drawing;

namespace Infragistics.Win
{
	public enum UIElementBorderStyle
	{
		Default, None, Solid
	}

	public enum DefaultableBoolean
	{
		Default, True, False
	}

	public enum HAlign
	{
		Default, Left, Center, Right
	}

	/// <summary>Colours and alignment; the owner is told of every change so that it shows.</summary>
	public class Appearance
	{
		private Color backColor;
		private HAlign textHAlign;
		internal Action Changed;

		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; Changed?.Invoke(); }
		}

		public HAlign TextHAlign
		{
			get { return textHAlign; }
			set { textHAlign = value; Changed?.Invoke(); }
		}
	}
}

namespace Infragistics.Win.Misc
{
	public delegate void DesktopAlertLinkClickedEventHandler(object sender, DesktopAlertLinkClickedEventArgs e);

	public class DesktopAlertLinkClickedEventArgs : EventArgs
	{
	}

	/// <summary>Holds the link-clicked event only: nothing in the program shows an alert.</summary>
	public class UltraDesktopAlert : Component
	{
		public UltraDesktopAlert()
		{
		}

		public UltraDesktopAlert(IContainer container)
		{
			container.Add(this);
		}

#pragma warning disable 67
		public event DesktopAlertLinkClickedEventHandler DesktopAlertLinkClicked;
#pragma warning restore 67
	}
}
