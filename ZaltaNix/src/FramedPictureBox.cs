/*
 * A PictureBox subclass whose constructor runs designer-style setup: it creates a second picture
 * box and a panel kept in private fields, sizes itself to 100 by 100 pixels, and disposes its
 * components container along with itself.
 */
namespace ZaltaNix
{
    using System.Windows.Forms;

    public class FramedPictureBox : PictureBox
    {
       private System.Windows.Forms.PictureBox pictureBox1;
       private System.Windows.Forms.Panel panel1;
       /// <summary>
       /// Required designer variable.
       /// </summary>
       private System.ComponentModel.IContainer components;

       public FramedPictureBox()
       {
          // Required to initialize the component.
          InitializeComponent();
       }

       /// <summary>
       /// Clean up any resources being used.
       /// </summary>
       protected override void Dispose( bool disposing )
       {
          // Only an explicit Dispose, where disposing is true, releases the container; the base
          // call below runs in both cases.
          if (disposing && (components != null) )
          {
             components.Dispose();
          }
          base.Dispose (disposing);
       }

       /// <summary>
       /// Required method for Designer support - do not modify
       /// the contents of this method with the code editor.
       /// </summary>
       private void InitializeComponent()
       {
          this.pictureBox1 = new System.Windows.Forms.PictureBox();
          this.panel1 = new System.Windows.Forms.Panel();
          ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
          this.SuspendLayout();
          // 
          // pictureBox1
          // 
          this.pictureBox1.Location = new System.Drawing.Point(0, 0);
          this.pictureBox1.Name = "pictureBox1";
          this.pictureBox1.Size = new System.Drawing.Size(100, 50);
          this.pictureBox1.TabIndex = 0;
          this.pictureBox1.TabStop = false;
          // 
          // panel1
          // 
          this.panel1.Location = new System.Drawing.Point(0, 0);
          this.panel1.Name = "panel1";
          this.panel1.Size = new System.Drawing.Size(200, 100);
          this.panel1.TabIndex = 0;
          // 
          // FramedPictureBox
          // 
          this.Size = new System.Drawing.Size(100, 100);
          ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
          this.ResumeLayout(false);

       }
    }
}
