namespace norraRia.easyMarker.Processing.UI
{
    partial class SquaresRecognizerControls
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SquaresRecognizerControls));
            this._settingsGroup = new System.Windows.Forms.GroupBox();
            this._getContoursImage = new System.Windows.Forms.CheckBox();
            this._showContours = new System.Windows.Forms.CheckBox();
            this._settingsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // _settingsGroup
            // 
            resources.ApplyResources(this._settingsGroup, "_settingsGroup");
            this._settingsGroup.Controls.Add(this._getContoursImage);
            this._settingsGroup.Controls.Add(this._showContours);
            this._settingsGroup.Name = "_settingsGroup";
            this._settingsGroup.TabStop = false;
            // 
            // _getContoursImage
            // 
            resources.ApplyResources(this._getContoursImage, "_getContoursImage");
            this._getContoursImage.Name = "_getContoursImage";
            this._getContoursImage.UseVisualStyleBackColor = true;
            // 
            // _showContours
            // 
            resources.ApplyResources(this._showContours, "_showContours");
            this._showContours.Name = "_showContours";
            this._showContours.UseVisualStyleBackColor = true;
            // 
            // SquaresRecognizerControls
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._settingsGroup);
            this.Name = "SquaresRecognizerControls";
            this._settingsGroup.ResumeLayout(false);
            this._settingsGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox _settingsGroup;
        private System.Windows.Forms.CheckBox _showContours;
        private System.Windows.Forms.CheckBox _getContoursImage;
    }
}
