using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RalneVio
{
    partial class EspressoCodeSearch
    {
        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ElhMain = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // ElhMain
            // 
            this.ElhMain.Dock = DockStyle.Fill;
            this.ElhMain.Location = new Point(0, 0);
            this.ElhMain.Name = "ElhMain";
            this.ElhMain.Size = new Size(150, 150);
            this.ElhMain.TabIndex = 0;
            this.ElhMain.Text = "elementHost1";
            this.ElhMain.Child = null;
            // 
            // EspressoCodeSearch
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.ElhMain);
            this.Name = "EspressoCodeSearch";
            this.Load += new System.EventHandler(this.EspressoCodeSearch_Load);
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Integration.ElementHost ElhMain;
    }
}
