/*
 * A user control that pairs a text box with a "..." button, which opens a folder or file dialog
 * depending on Mode and writes the chosen path back into the text box. Edits to the text raise the
 * control's own TextChanged event through ChangesPending. Enabling or disabling the control is
 * copied onto both child controls.
 */
using System;
using System.Windows.Forms;

namespace RALBEREN.EvmeFen.Utils
{
	public partial class PathChooser : UserControl
	{
		[Serializable]
		public enum ChoiceMode
		{
			Directory,
			File,
		}

		private ChoiceMode	mode;
		private string		filter;
		private EventHandler		eventChanged;
		private bool changesPending = false;
		
		public PathChooser()
		{
			Filter = global::RALBEREN.EvmeFen.Resource.Resources.FileFilterAll;
			Mode    = ChoiceMode.Directory;
			InitializeComponent();
		}

		public ChoiceMode Mode { get { return this.mode; } set { this.mode = value; } }
		public string Filter { get { return this.filter; } set { this.filter = value; } }

		/// <summary>
		/// Hides the base event: handlers are kept in eventChanged and run only when ChangesPending
		/// is set, with null event args.
		/// </summary>
		public new event EventHandler TextChanged { add { this.eventChanged += value; } remove { this.eventChanged -= value; } }

		public bool ChangesPending
		{
			get { return this.changesPending; }
			set
			{
				// Setting the flag to either true or false raises TextChanged, so clearing it also
				// notifies listeners.
				this.changesPending = value;
				EventHandler ev = this.eventChanged;
				if (ev != null)
					ev(this, null);
			}
		}

		public new bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
				EnableControlState();
			}
		}

		public new string Text
		{
			get
			{
				return textBox.Text;
			}
			set
			{
				textBox.Text = value;
				EnableControlState();
			}
		}
		
		private void click( object sender, EventArgs e )
		{
			switch (Mode)
			{
			case ChoiceMode.Directory:
				FolderBrowserDialog fbd	= new FolderBrowserDialog();
				fbd.SelectedPath = Text;
				if (fbd.ShowDialog() == DialogResult.OK)
				{
					if (Text != fbd.SelectedPath)
						Text = fbd.SelectedPath;
				}
				break;
			case ChoiceMode.File:
				OpenFileDialog ofd	= new OpenFileDialog();
				ofd.FileName		= Text;
				ofd.Filter			= Filter;
				if (ofd.ShowDialog() == DialogResult.OK)
				{
					Text = ofd.FileName;
				}
				break;
			}
		}
		private void EnableControlState()
		{
			textBox.Enabled = Enabled;
			btChoose.Enabled = Enabled;
		}
		private void load( object sender, EventArgs e )
		{
			EnableControlState();
		}
		private void TextModified(object sender, EventArgs e)
		{
			ChangesPending = true;
		}
		private void textBox_DoubleClick(object sender, EventArgs e)
		{
			textBox.SelectAll();
		}
	}
}
