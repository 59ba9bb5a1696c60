/*
 * A user control filled by a read-only multiline text box; on Load it wraps that box in a
 * TextBoxTraceListener exposed through TextBoxTrace, which stays null until Load runs.
 */
using System;
using System.Windows.Forms;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Utils
{
	public class TextboxAutoscrollTraceListener : UserControl
	{
		private TextBoxTraceListener _textBoxTraceListener;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox textBox;

		public TextboxAutoscrollTraceListener()
		{
			InitializeComponent();
		}

		public TextBoxTraceListener TextBoxTrace => _textBoxTraceListener;

		private void SetTextBoxTraceListener(TextBoxTraceListener textBoxTraceListener)
		{
			_textBoxTraceListener = textBoxTraceListener;
		}

		private void TextboxAutoscrollTraceListener_Load(object sender, EventArgs e)
		{
			SetTextBoxTraceListener(new TextBoxTraceListener(textBox));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// The listener is taken out of the global Trace.Listeners collection before being
			// disposed, so later trace output is no longer sent to it.
			if (disposing && (_textBoxTraceListener != null))
			{
				System.Diagnostics.Trace.Listeners.Remove(_textBoxTraceListener);
				_textBoxTraceListener.Dispose();
				_textBoxTraceListener = null;
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.textBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox.Font = new System.Drawing.Font(Constants.ConsolasFont, 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBox.HideSelection = false;
			this.textBox.Location = new System.Drawing.Point(0, 0);
			this.textBox.Multiline = true;
			this.textBox.Name = "textBox";
			this.textBox.ReadOnly = true;
			this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox.Size = new System.Drawing.Size(200, 200);
			this.textBox.TabIndex = 7;
			// 
			// TextBoxAutoScroll
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textBox);
			this.Name = "TextBoxAutoScroll";
			this.Size = new System.Drawing.Size(200, 200);
			this.Load += new System.EventHandler(this.TextboxAutoscrollTraceListener_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
