using System;

namespace SpectNow
{
  partial class Form1
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.listBoxDevice = new System.Windows.Forms.ListBox();
      this.listBoxSampleRate = new System.Windows.Forms.ListBox();
      this.listBoxSourceLine = new System.Windows.Forms.ListBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.pictureBoxSpect = new System.Windows.Forms.PictureBox();
      this.timerToDraw = new System.Windows.Forms.Timer(this.components);
      this.textBoxInfo = new System.Windows.Forms.TextBox();
      this.buttonStop = new System.Windows.Forms.Button();
      this.checkBoxGuide = new System.Windows.Forms.CheckBox();
      this.panelSpect = new System.Windows.Forms.Panel();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpect)).BeginInit();
      this.panelSpect.SuspendLayout();
      this.SuspendLayout();
      // 
      // listBoxDevice
      // 
      this.listBoxDevice.FormattingEnabled = true;
      this.listBoxDevice.ItemHeight = 12;
      this.listBoxDevice.Location = new System.Drawing.Point(6, 18);
      this.listBoxDevice.Name = "listBoxDevice";
      this.listBoxDevice.Size = new System.Drawing.Size(115, 76);
      this.listBoxDevice.TabIndex = 1;
      this.listBoxDevice.SelectedIndexChanged += new System.EventHandler(this.listBoxDevice_SelectedIndexChanged);
      // 
      // listBoxSampleRate
      // 
      this.listBoxSampleRate.FormattingEnabled = true;
      this.listBoxSampleRate.ItemHeight = 12;
      this.listBoxSampleRate.Location = new System.Drawing.Point(127, 18);
      this.listBoxSampleRate.Name = "listBoxSampleRate";
      this.listBoxSampleRate.Size = new System.Drawing.Size(56, 76);
      this.listBoxSampleRate.TabIndex = 1;
      this.listBoxSampleRate.SelectedIndexChanged += new System.EventHandler(this.listBoxSampleRate_SelectedIndexChanged);
      // 
      // listBoxSourceLine
      // 
      this.listBoxSourceLine.FormattingEnabled = true;
      this.listBoxSourceLine.ItemHeight = 12;
      this.listBoxSourceLine.Location = new System.Drawing.Point(6, 18);
      this.listBoxSourceLine.Name = "listBoxSourceLine";
      this.listBoxSourceLine.Size = new System.Drawing.Size(100, 76);
      this.listBoxSourceLine.TabIndex = 1;
      this.listBoxSourceLine.SelectedIndexChanged += new System.EventHandler(this.listBoxSourceLine_SelectedIndexChanged);
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.listBoxDevice);
      this.groupBox1.Controls.Add(this.listBoxSampleRate);
      this.groupBox1.Location = new System.Drawing.Point(12, 12);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(189, 100);
      this.groupBox1.TabIndex = 2;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Device && Sample Rate";
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.listBoxSourceLine);
      this.groupBox2.Location = new System.Drawing.Point(207, 12);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(112, 100);
      this.groupBox2.TabIndex = 3;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Recording Source";
      // 
      // pictureBoxSpect
      // 
      this.pictureBoxSpect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pictureBoxSpect.Location = new System.Drawing.Point(6, 6);
      this.pictureBoxSpect.Margin = new System.Windows.Forms.Padding(6);
      this.pictureBoxSpect.MinimumSize = new System.Drawing.Size(64, 64);
      this.pictureBoxSpect.Name = "pictureBoxSpect";
      this.pictureBoxSpect.Size = new System.Drawing.Size(438, 88);
      this.pictureBoxSpect.TabIndex = 4;
      this.pictureBoxSpect.TabStop = false;
      this.pictureBoxSpect.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxSpect_MouseMove);
      this.pictureBoxSpect.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxSpect_Paint);
      // 
      // timerToDraw
      // 
      this.timerToDraw.Interval = 1;
      this.timerToDraw.Tick += new System.EventHandler(this.timerToDraw_Tick);
      // 
      // textBoxInfo
      // 
      this.textBoxInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.textBoxInfo.Font = new System.Drawing.Font("MS UI Gothic", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.textBoxInfo.Location = new System.Drawing.Point(12, 118);
      this.textBoxInfo.Name = "textBoxInfo";
      this.textBoxInfo.Size = new System.Drawing.Size(454, 26);
      this.textBoxInfo.TabIndex = 5;
      // 
      // buttonStop
      // 
      this.buttonStop.Location = new System.Drawing.Point(325, 89);
      this.buttonStop.Name = "buttonStop";
      this.buttonStop.Size = new System.Drawing.Size(75, 23);
      this.buttonStop.TabIndex = 6;
      this.buttonStop.Text = "Stop/Start";
      this.buttonStop.UseVisualStyleBackColor = true;
      this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
      // 
      // checkBoxGuide
      // 
      this.checkBoxGuide.AutoSize = true;
      this.checkBoxGuide.Location = new System.Drawing.Point(325, 67);
      this.checkBoxGuide.Name = "checkBoxGuide";
      this.checkBoxGuide.Size = new System.Drawing.Size(109, 16);
      this.checkBoxGuide.TabIndex = 7;
      this.checkBoxGuide.Text = "Show Guide Line";
      this.checkBoxGuide.UseVisualStyleBackColor = true;
      // 
      // panelSpect
      // 
      this.panelSpect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.panelSpect.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panelSpect.Controls.Add(this.pictureBoxSpect);
      this.panelSpect.Location = new System.Drawing.Point(12, 150);
      this.panelSpect.Name = "panelSpect";
      this.panelSpect.Size = new System.Drawing.Size(454, 104);
      this.panelSpect.TabIndex = 8;
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(328, 9);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(138, 12);
      this.label1.TabIndex = 9;
      this.label1.Text = "Copyright (C) 2009 Ixsanex";
      // 
      // Form1
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(478, 266);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.panelSpect);
      this.Controls.Add(this.checkBoxGuide);
      this.Controls.Add(this.buttonStop);
      this.Controls.Add(this.textBoxInfo);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.Name = "Form1";
      this.Text = "SpectNow Version 2.0";
      this.Load += new System.EventHandler(this.Form1_Load);
      this.SizeChanged += new System.EventHandler(this.Form1_SizeChanged);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
      this.groupBox1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpect)).EndInit();
      this.panelSpect.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.ListBox listBoxDevice;
    private System.Windows.Forms.ListBox listBoxSampleRate;
    private System.Windows.Forms.ListBox listBoxSourceLine;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.PictureBox pictureBoxSpect;
    private System.Windows.Forms.Timer timerToDraw;
    private System.Windows.Forms.TextBox textBoxInfo;
    public System.Windows.Forms.Button buttonStop;
    private System.Windows.Forms.CheckBox checkBoxGuide;
    private System.Windows.Forms.Panel panelSpect;
    private System.Windows.Forms.Label label1;
  }
}
