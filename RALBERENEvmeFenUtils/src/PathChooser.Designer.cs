using System;
using System.Windows.Forms;
using System.ComponentModel;
using Resource = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Utils
{
	public partial class PathChooser
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer      components;
		private TableLayoutPanel    tableLayoutPanel1;
		private Button          btChoose;
		private TextBox         textBox;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.textBox = new System.Windows.Forms.TextBox();
			this.btChoose = new System.Windows.Forms.Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
			this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
			this.tableLayoutPanel1.Controls.Add( this.textBox, 0, 0 );
			this.tableLayoutPanel1.Controls.Add( this.btChoose, 1, 0 );
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point( 0, 0 );
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding( 0 );
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle() );
			this.tableLayoutPanel1.Size = new System.Drawing.Size( 246, 26 );
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// textBox
			// 
			this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox.Location = new System.Drawing.Point( 3, 3 );
			this.textBox.Name = "textBox";
			this.textBox.Size = new System.Drawing.Size( 210, 20 );
			this.textBox.TabIndex = 4;
			this.textBox.TextChanged += new System.EventHandler( this.TextModified );
			this.textBox.DoubleClick += new System.EventHandler( this.textBox_DoubleClick );
			// 
			// btChoose
			// 
			this.btChoose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btChoose.Location = new System.Drawing.Point( 219, 3 );
			this.btChoose.Name = "btChoose";
			this.btChoose.Size = new System.Drawing.Size( 24, 20 );
			this.btChoose.TabIndex = 3;
			this.btChoose.Text = "...";
			this.btChoose.UseVisualStyleBackColor = true;
			this.btChoose.Click += new System.EventHandler( this.click );
			// 
			// PathChooser
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.tableLayoutPanel1 );
			this.Margin = new System.Windows.Forms.Padding( 0 );
			this.Name = "PathChooser";
			this.Size = new System.Drawing.Size( 246, 26 );
			this.Load += new System.EventHandler( this.load );
			this.tableLayoutPanel1.ResumeLayout( false );
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();

		}
	}
}
