namespace norraRia.easyMarker.Processing.UI
{
    partial class StarsRecognizerControls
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StarsRecognizerControls));
            this._settingsGroup = new System.Windows.Forms.GroupBox();
            this._drawContours = new System.Windows.Forms.CheckBox();
            this._drawDefects = new System.Windows.Forms.CheckBox();
            this._getBinaryImage = new System.Windows.Forms.CheckBox();
            this._getContoursImage = new System.Windows.Forms.CheckBox();
            this._settingsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // _settingsGroup
            // 
            resources.ApplyResources(this._settingsGroup, "_settingsGroup");
            this._settingsGroup.Controls.Add(this._drawContours);
            this._settingsGroup.Controls.Add(this._drawDefects);
            this._settingsGroup.Controls.Add(this._getBinaryImage);
            this._settingsGroup.Controls.Add(this._getContoursImage);
            this._settingsGroup.Name = "_settingsGroup";
            this._settingsGroup.TabStop = false;
            // 
            // _drawContours
            // 
            resources.ApplyResources(this._drawContours, "_drawContours");
            this._drawContours.Name = "_drawContours";
            this._drawContours.UseVisualStyleBackColor = true;
            // 
            // _drawDefects
            // 
            resources.ApplyResources(this._drawDefects, "_drawDefects");
            this._drawDefects.Name = "_drawDefects";
            this._drawDefects.UseVisualStyleBackColor = true;
            // 
            // _getBinaryImage
            // 
            resources.ApplyResources(this._getBinaryImage, "_getBinaryImage");
            this._getBinaryImage.Name = "_getBinaryImage";
            this._getBinaryImage.UseVisualStyleBackColor = true;
            // 
            // _getContoursImage
            // 
            resources.ApplyResources(this._getContoursImage, "_getContoursImage");
            this._getContoursImage.Name = "_getContoursImage";
            this._getContoursImage.UseVisualStyleBackColor = true;
            // 
            // StarsRecognizerControls
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._settingsGroup);
            this.Name = "StarsRecognizerControls";
            this._settingsGroup.ResumeLayout(false);
            this._settingsGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox _settingsGroup;
        private System.Windows.Forms.CheckBox _getContoursImage;
        private System.Windows.Forms.CheckBox _getBinaryImage;
        private System.Windows.Forms.CheckBox _drawDefects;
        private System.Windows.Forms.CheckBox _drawContours;
    }
}
