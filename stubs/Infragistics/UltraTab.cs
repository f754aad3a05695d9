// Stand-in for the Infragistics tab control (stubs/Infragistics): a small working replacement on TabControl, written from the calls in src/ and the designer's use.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTabControl
{
	public delegate void SelectedTabChangingEventHandler(object sender, SelectedTabChangingEventArgs e);

	public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);

	/// <summary>Raised before the shown tab changes; Cancel keeps the current tab.</summary>
	public class SelectedTabChangingEventArgs : CancelEventArgs
	{
		public SelectedTabChangingEventArgs(UltraTab tab)
		{
			Tab = tab;
		}

		public UltraTab Tab { get; private set; }
	}

	public class SelectedTabChangedEventArgs : EventArgs
	{
		public SelectedTabChangedEventArgs(UltraTab tab, UltraTab previousSelectedTab)
		{
			Tab = tab;
			PreviousSelectedTab = previousSelectedTab;
		}

		public UltraTab Tab { get; private set; }
		public UltraTab PreviousSelectedTab { get; private set; }
	}

	/// <summary>Shows its tabs in a TabControl docked as its first child, so the user can click any tab.</summary>
	public class UltraTabControlBase : Control
	{
		private readonly TabControl view = new TabControl();
		private UltraTab selected;
		private bool switching;

		public UltraTabControlBase()
		{
			Tabs = new UltraTabsCollection(this);
			view.Dock = DockStyle.Fill;
			view.Selecting += OnViewSelecting;
			view.SelectedIndexChanged += OnViewSelectedIndexChanged;
			Controls.Add(view);
		}

		public event SelectedTabChangingEventHandler SelectedTabChanging;

		public event SelectedTabChangedEventHandler SelectedTabChanged;

		public UltraTabsCollection Tabs { get; private set; }

		/// <summary>The shown tab; the first added tab until another is selected.</summary>
		public UltraTab SelectedTab => selected;
		public UltraTab ActiveTab => selected;

		internal void AddPage(UltraTab tab)
		{
			if (selected == null)
			{
				selected = tab;
			}
			view.TabPages.Add(tab.TabPage);
		}

		/// <summary>Shows the tab, unless it is shown already or a SelectedTabChanging handler cancels.</summary>
		internal void Select(UltraTab tab)
		{
			if (tab == selected || !Changing(tab))
			{
				return;
			}
			switching = true;
			try
			{
				view.SelectedIndex = tab.Index;
			}
			finally
			{
				switching = false;
			}
			Changed(tab);
		}

		private bool Changing(UltraTab tab)
		{
			SelectedTabChangingEventArgs e = new SelectedTabChangingEventArgs(tab);
			SelectedTabChanging?.Invoke(this, e);
			return !e.Cancel;
		}

		private void Changed(UltraTab tab)
		{
			UltraTab previous = selected;
			selected = tab;
			SelectedTabChanged?.Invoke(this, new SelectedTabChangedEventArgs(tab, previous));
		}

		private void OnViewSelecting(object sender, TabControlCancelEventArgs e)
		{
			if (!switching && e.TabPageIndex >= 0 && e.TabPageIndex < Tabs.Count && Tabs[e.TabPageIndex] != selected)
			{
				e.Cancel = !Changing(Tabs[e.TabPageIndex]);
			}
		}

		private void OnViewSelectedIndexChanged(object sender, EventArgs e)
		{
			int i = view.SelectedIndex;
			if (!switching && i >= 0 && i < Tabs.Count && Tabs[i] != selected)
			{
				Changed(Tabs[i]);
			}
		}
	}

	public class UltraTabControl : UltraTabControlBase
	{
	}

	public class UltraTabsCollection : KeyedItemCollection<UltraTab>
	{
		private readonly UltraTabControlBase owner;

		internal UltraTabsCollection(UltraTabControlBase owner)
		{
			this.owner = owner;
		}

		public UltraTab Add(string key, string text)
		{
			UltraTab tab = new UltraTab(owner, key, text, List.Count);
			List.Add(tab);
			owner.AddPage(tab);
			return tab;
		}
	}

	public class UltraTab : KeyedItem
	{
		private readonly UltraTabControlBase owner;

		internal UltraTab(UltraTabControlBase owner, string key, string text, int index)
		{
			this.owner = owner;
			Key = key;
			Index = index;
			TabPage = new UltraTabPageControl();
			Text = text;
		}

		public int Index { get; private set; }

		public string Text
		{
			get { return TabPage.Text; }
			set { TabPage.Text = value; }
		}

		/// <summary>The container the tab shows; put its controls in TabPage.Controls.</summary>
		public UltraTabPageControl TabPage { get; private set; }

		/// <summary>Setting true shows this tab (raising SelectedTabChanging and SelectedTabChanged).</summary>
		public bool Selected
		{
			get { return owner.SelectedTab == this; }
			set
			{
				if (value)
				{
					owner.Select(this);
				}
			}
		}
	}

	public class UltraTabPageControl : TabPage
	{
	}
}
