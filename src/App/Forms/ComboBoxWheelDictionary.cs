/*
 * A resource dictionary whose mouse-wheel handler moves a combo box's selection by one item per
 * wheel event. InitializeComponent loads its markup only once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace App.Forms
{ 
	public sealed class ComboBoxWheelDictionary : ResourceDictionary, IComponentConnector
	{
		private bool _contentLoaded;

		/// <summary>
		/// Wheel up selects the previous item and stops at 0; wheel down selects the next item and
		/// stops at the last one. With nothing selected (-1), wheel down selects item 0.
		/// </summary>
		private void ScrollByMouse(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			int i = (sender as System.Windows.Controls.ComboBox).SelectedIndex;

			if (e.Delta > 0)
			{
				if (i > 0)
					(sender as System.Windows.Controls.ComboBox).SelectedIndex = i - 1;

			}
			else if (e.Delta < 0)
			{
				if (i < (sender as System.Windows.Controls.ComboBox).Items.Count - 1)
					(sender as System.Windows.Controls.ComboBox).SelectedIndex = i + 1;
			}
		}

		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			Uri resourceLocater = new Uri(StringLookup.gg(30591540), UriKind.Relative);
			Application.LoadComponent(this, resourceLocater);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			_contentLoaded = true;
		}
	}
}
