using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quarevel.Forms.HdrGeneration;
using Quarevel.Misc;
using ZaltaNix;
using Quarevel.Forms.Notifications;
using Quarevel.Utils;

namespace Quarevel.Forms.HdrGeneration
{
    partial class BrowsePhotoPanel
    {
            #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlLoadImages;
        private System.Windows.Forms.Label lblCanLoadSinglePhoto;
        private KButton buttonAddFile;
        private System.Windows.Forms.Label lblFind;
        private System.Windows.Forms.Label lblDragAndDrop;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblBracketedPhotos;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowsePhotoPanel));
            this.pnlLoadImages = new System.Windows.Forms.Panel();
            this.lblCanLoadSinglePhoto = new System.Windows.Forms.Label();
            this.buttonAddFile = new ZaltaNix.KButton();
            this.lblFind = new System.Windows.Forms.Label();
            this.lblDragAndDrop = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblBracketedPhotos = new System.Windows.Forms.Label();
            this.pnlLoadImages.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLoadImages
            // 
            this.pnlLoadImages.Controls.Add(this.lblCanLoadSinglePhoto);
            this.pnlLoadImages.Controls.Add(this.buttonAddFile);
            this.pnlLoadImages.Controls.Add(this.lblFind);
            this.pnlLoadImages.Controls.Add(this.lblDragAndDrop);
            this.pnlLoadImages.Controls.Add(this.label4);
            this.pnlLoadImages.Controls.Add(this.lblBracketedPhotos);
            resources.ApplyResources(this.pnlLoadImages, "pnlLoadImages");
            this.pnlLoadImages.Name = "pnlLoadImages";
            // 
            // lblCanLoadSinglePhoto
            // 
            resources.ApplyResources(this.lblCanLoadSinglePhoto, "lblCanLoadSinglePhoto");
            this.lblCanLoadSinglePhoto.Name = "lblCanLoadSinglePhoto";
            // 
            // buttonAddFile
            // 
            resources.ApplyResources(this.buttonAddFile, "buttonAddFile");
            this.buttonAddFile.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.ColorSchemeAddButton;
            this.buttonAddFile.ControlType = Quarevel.Misc.ECustomControlType.ButtonDarkBlue;
            this.buttonAddFile.Icon = null;
            this.buttonAddFile.IsExpanded = false;
            this.buttonAddFile.IsFlatButton = false;
            this.buttonAddFile.IsPushButton = false;
            this.buttonAddFile.IsSelectePushButton = true;
            this.buttonAddFile.IsToggleButton = false;
            this.buttonAddFile.IsToggled = false;
            this.buttonAddFile.Name = "buttonAddFile";
            this.buttonAddFile.PushButtonFace = null;
            this.buttonAddFile.Click += new System.EventHandler(this.AddFileButtonClicked);
            // 
            // lblFind
            // 
            resources.ApplyResources(this.lblFind, "lblFind");
            this.lblFind.Name = "lblFind";
            // 
            // lblDragAndDrop
            // 
            resources.ApplyResources(this.lblDragAndDrop, "lblDragAndDrop");
            this.lblDragAndDrop.Name = "lblDragAndDrop";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // lblBracketedPhotos
            // 
            resources.ApplyResources(this.lblBracketedPhotos, "lblBracketedPhotos");
            this.lblBracketedPhotos.Name = "lblBracketedPhotos";
            // 
            // BrowsePhotoPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlLoadImages);
            this.Name = "BrowsePhotoPanel";
            this.pnlLoadImages.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
