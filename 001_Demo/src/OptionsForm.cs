/*
 * Builds a tabbed options dialog in code and copies values between its controls and an
 * OptionsState. The constructor stores the state, and InitializeComponent creates seven tab pages.
 * It then calls one Initialize…Tab method per page, and each lays out its controls with a
 * FormBuilder and seeds them from OptState, converting stored twips into the chosen display unit.
 * Checkboxes gate groups of fields through ActivateFieldsMaker, and small handlers keep the
 * previews, text colors and file list current. Apply reads every control back, turning lengths
 * into twips through ValidateAndSet, and on a bad number restores a snapshot of OptState and
 * leaves the dialog open; Cancel closes without writing anything.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections;

namespace Demo
{
	/// <summary>
	/// Lengths are shown to the user in inches, centimetres or points, but OptState holds them in
	/// twips, at 1440 per inch; every load converts with ConvertFromTwips and every save with
	/// ConvertToTwips.
	/// </summary>
	public class OptionsForm : System.Windows.Forms.Form
	{
		#region Variables

		// Widths and heights of controls
		public const int WIDTH = 400; 
		public const int HEIGHT = 500;
        /// <summary>
        /// Recomputed in InitializeComponent as WIDTH plus the system's vertical scroll bar width,
        /// e.g. 400 + 17 = 417, so pages with AutoScroll still fit WIDTH of content beside the bar.
        /// </summary>
        public int WIDTH_EXT = 400;
        private const int TAB_HEIGHT = 50;
		private const int BUTTON_HEIGHT = 20;
		private const int BUTTON_WIDTH = 90;
		private const int UNIT_BOX_WIDTH = 40;
		private const int BUTTON_WIDTH_LONG = 120;
		private const int SPACING = 5;
        private const int TAB_TOP_OFFSET = 10;

		private const int CHECKBOX_WIDTH = 12;

		// Controls
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button ApplyButton;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.TabPage FormatTab;
		private System.Windows.Forms.TabPage PageTab;
		private System.Windows.Forms.TabPage SecurityTab;
		private System.Windows.Forms.TabPage QualityTab;
		private System.Windows.Forms.TabPage CompatTab;
		private System.Windows.Forms.TabPage PrintingTab;
		private System.Windows.Forms.TabPage OtherTab;
		private System.Windows.Forms.TabControl TabControls;

		private System.Windows.Forms.CheckBox PaperSizeCustomCheckBox;
		private System.Windows.Forms.CheckBox MarginCheckBox;
		private System.Windows.Forms.CheckBox BorderCheckBox;
		private System.Windows.Forms.CheckBox PageNumCheckBox;
        private System.Windows.Forms.CheckBox OmitLastEmptyPageCheckBox;
        private System.Windows.Forms.CheckBox ExpandWidthCheckBox;
        private System.Windows.Forms.CheckBox ShrinkImagesToFitCheckBox;
        private System.Windows.Forms.CheckBox ExactTextPlacementCheckBox;
        private System.Windows.Forms.CheckBox ConvertComboBoxesCheckBox;
		private System.Windows.Forms.CheckBox EncryptCheckBox;
		private System.Windows.Forms.CheckBox OwnerPwdCheckBox;
		private System.Windows.Forms.CheckBox UserPwdCheckBox;
		private System.Windows.Forms.CheckBox PwdUserCanPrintCheckBox;
		private System.Windows.Forms.CheckBox PwdUserCanCopyCheckBox;
		private System.Windows.Forms.CheckBox PwdUserCanModifyCheckBox;
		private System.Windows.Forms.CheckBox CompressTextCheckBox;
		private System.Windows.Forms.CheckBox UseOrigJpegsCheckBox;
		private System.Windows.Forms.CheckBox EmfAsBmpCheckBox;
		private System.Windows.Forms.CheckBox EmbedFontsCheckBox;
		private System.Windows.Forms.CheckBox LegSecPropCheckBox;
		private System.Windows.Forms.CheckBox NoScalingCheckBox;
		private System.Windows.Forms.CheckBox DuplexShortCheckBox;
		private System.Windows.Forms.CheckBox DuplexLongCheckBox;
		private System.Windows.Forms.CheckBox InWebServerCheckBox;
		private System.Windows.Forms.CheckBox DoCachingCheckBox;
		private System.Windows.Forms.CheckBox IsolateUnicodeCheckBox;
		private System.Windows.Forms.CheckBox HideTrackingCheckBox;
		private System.Windows.Forms.CheckBox NoTOCUpdateCheckBox;
		private System.Windows.Forms.CheckBox ClearBackgroundCheckBox;
		private System.Windows.Forms.CheckBox HideCommentsCheckBox;
		private System.Windows.Forms.CheckBox TaggedPdfCheckBox;

		private System.Windows.Forms.TextBox TitleBox;
		private System.Windows.Forms.TextBox PaperSizeWidthTextBox;
		private System.Windows.Forms.TextBox PaperSizeHeightTextBox;
		private System.Windows.Forms.TextBox MarginTopTextBox;
		private System.Windows.Forms.TextBox MarginBottomTextBox;
		private System.Windows.Forms.TextBox MarginLeftTextBox;
		private System.Windows.Forms.TextBox MarginRightTextBox;
		private System.Windows.Forms.TextBox BorderWidthTextBox;
		private System.Windows.Forms.TextBox BorderSpacingTextBox;
		private System.Windows.Forms.TextBox PageNumBeforeTextBox;
		private System.Windows.Forms.TextBox PageNumMidTextBox;
		private System.Windows.Forms.TextBox PageNumAfterTextBox;
		private System.Windows.Forms.TextBox PageNumDistanceTextBox;
		private System.Windows.Forms.TextBox OwnerPwdTextBox;
		private System.Windows.Forms.TextBox UserPwdTextBox;
		
		private System.Windows.Forms.ComboBox PaperSizeUnitComboBox;
		private System.Windows.Forms.ComboBox MarginUnitComboBox;
		private System.Windows.Forms.ComboBox BorderTypeComboBox;
		private System.Windows.Forms.ComboBox BorderSpacingUnitComboBox;
		private System.Windows.Forms.ComboBox PageNumDistanceUnitComboBox;
		private System.Windows.Forms.ComboBox PageNumHorizAlignComboBox;
		private System.Windows.Forms.ComboBox PageNumVertAlignComboBox;
		private System.Windows.Forms.ComboBox PictQualityComboBox;
		private System.Windows.Forms.ComboBox CompLevelComboBox;
		private System.Windows.Forms.RadioButton OrientPortraitRadioButton;
		private System.Windows.Forms.RadioButton OrientLandscapeRadioButton;
		private System.Windows.Forms.Label PageNumPreviewLabel;
		private System.Windows.Forms.Button ColorPreviewButton;
		private System.Windows.Forms.Button AddButton;
		/// <summary>
		/// A single dialog instance, created once in InitializeComponent and reused by every
		/// ColorPicker call.
		/// </summary>
		private System.Windows.Forms.ColorDialog ColorDialog;
        /// <summary>
        /// Holds the embedded-file rows of the compliance group. It is filled from
        /// OptState.embedFiles when the compat tab is built and is read back and cleared by Apply.
        /// </summary>
        private FileEmbedStructure FileEmbeddings;

		// Options state
		public OptionsState OptState;

		// Utilities
		private FormBuilder CompBuilder;

		#endregion /Variables

		#region Constructors

		// Called by options activator, passes in the current options state and initializes it all
		public OptionsForm(OptionsState MainOptState)
		{
			// Must be assigned before InitializeComponent runs, since every tab initializer reads
			// OptState to seed its controls.
			OptState = MainOptState;
			InitializeComponent();
		}

		#endregion /Constructors

		#region Fields

		/// <summary>
		/// Creates the tab control and all seven pages before the tab initializers, because each
		/// initializer points its builder at one of those pages. With the constants, the tab
		/// control is 500 − 20 − 2·5 = 470 high and the buttons sit at y = 500 − 20 − 5 = 475.
		/// Apply sits at x = 400 − 95 = 305 and Cancel at 210, both measured from WIDTH. TabIndex
		/// is a running counter, so pages and buttons are numbered in creation order. The client
		/// area is finally set to WIDTH_EXT by HEIGHT.
		/// </summary>
		private void InitializeComponent()
		{
			int TabIndex = 0;

            // Widen to make room for the vertical scroll bar
            WIDTH_EXT = WIDTH + SystemInformation.VerticalScrollBarWidth;

            // Create color menu
            ColorDialog = new ColorDialog();

			// First, the basics
			this.Text = "Options";

			// Tabs!
			components = new System.ComponentModel.Container();
			TabControls = new System.Windows.Forms.TabControl();
			TabControls.Location = new Point(0, 0);
			TabControls.Size = new Size(WIDTH_EXT, HEIGHT - BUTTON_HEIGHT - 2 * SPACING);
			TabControls.SelectedIndex = 0;
			TabControls.TabIndex = TabIndex++;

			// Format tab
			FormatTab = new System.Windows.Forms.TabPage();
			FormatTab.Text = "Format";
			FormatTab.Size = new Size(WIDTH_EXT, 214);
			FormatTab.TabIndex = TabIndex++;
			FormatTab.AutoScroll = true;
			TabControls.Controls.Add(FormatTab);

			// Page tab
			PageTab = new System.Windows.Forms.TabPage();
			PageTab.Text = "Page";
			PageTab.Size = new Size(WIDTH_EXT, 214);
			PageTab.TabIndex = TabIndex++;
			PageTab.AutoScroll = true;
			TabControls.Controls.Add(PageTab);

			// Security tab
			SecurityTab = new System.Windows.Forms.TabPage();
			SecurityTab.Text = "Security";
			SecurityTab.Size = new Size(256, 214);
			SecurityTab.TabIndex = TabIndex++;
			TabControls.Controls.Add(SecurityTab);

			// Quality tab
			QualityTab = new System.Windows.Forms.TabPage();
			QualityTab.Text = "Quality";
			QualityTab.Size = new Size(256, 214);
			QualityTab.TabIndex = TabIndex++;
			TabControls.Controls.Add(QualityTab);

			// Compat tab
			CompatTab = new System.Windows.Forms.TabPage();
			CompatTab.Text = "Compatability";
			CompatTab.Size = new Size(256, 214);
			CompatTab.TabIndex = TabIndex++;
			TabControls.Controls.Add(CompatTab);

			// Printing tab
			PrintingTab = new System.Windows.Forms.TabPage();
			PrintingTab.Text = "Printing";
			PrintingTab.Size = new Size(256, 214);
			PrintingTab.TabIndex = TabIndex++;;
			TabControls.Controls.Add(PrintingTab);

			// Other tab
			OtherTab = new System.Windows.Forms.TabPage();
			OtherTab.Text = "Other";
			OtherTab.Size = new Size(256, 214);
			OtherTab.TabIndex = TabIndex++;
			TabControls.Controls.Add(OtherTab);

			// Compile tabs
			InitializeFormatTab();
			InitializePageTab();
			InitializeSecurityTab();
			InitializeQualityTab(); 
			InitializeCompatabilityTab();
			InitializePrintTab();
			InitializeOtherTab();

			// Buttons
			// Apply
			int x = WIDTH;
			const int y = HEIGHT - BUTTON_HEIGHT - SPACING;
			x -= BUTTON_WIDTH + SPACING;
			ApplyButton = new System.Windows.Forms.Button();
			ApplyButton.Location = new Point(x, y);
			ApplyButton.Size = new Size(BUTTON_WIDTH, BUTTON_HEIGHT);
			ApplyButton.Name = "Apply";
			ApplyButton.Text = "Apply";
			ApplyButton.TabIndex = TabIndex++;
			ApplyButton.Click += new EventHandler(this.ApplyButton_Click);

			// Cancel
			x -= BUTTON_WIDTH + SPACING;
			CancelBtn = new System.Windows.Forms.Button();
			CancelBtn.Location = new Point(x, y);
			CancelBtn.Size = new Size(BUTTON_WIDTH, BUTTON_HEIGHT);
			CancelBtn.Name = "Cancel";
			CancelBtn.Text = "Cancel";
			CancelBtn.TabIndex = TabIndex++;
			CancelBtn.Click += new EventHandler(this.CancelBtn_Click);
			
			Controls.Add(TabControls);
			Controls.Add(ApplyButton);
			Controls.Add(CancelBtn);

			// Set the client size of the form to WIDTH_EXT, HEIGHT
			Rectangle cRect = RectangleToScreen(ClientRectangle);
			Size bordersize = SystemInformation.BorderSize;
			int titleHeight = cRect.Top - Top;
            ClientSize = new Size(WIDTH_EXT, HEIGHT);

		}

		#endregion /Fields

		#region Tabs

		#region Format Tab

		// Initializes it
		private void InitializeFormatTab()
		{
			// Each tab gets its own builder, pointed at its page before any control is added.
			FormBuilder FormatBuilder = CreateStandardFormBuilder();
			FormatBuilder.SetParent(FormatTab);

			// Add fields
            // Title box
            CreateLabel(FormatBuilder, "PDF Title", -1);
            // Seeded with the stored title; Apply copies the text back as is, with no check.
            TitleBox = CreateTextBox(FormatBuilder, OptState.title, BUTTON_WIDTH_LONG, OptState.title);

			// Margins
			FormBuilder MarginGroup = FormatBuilder.StartGroupBox("MARGINS");

			// set margins
			MarginCheckBox = CreateCheckBox(MarginGroup, "MarginCheckBox", CHECKBOX_WIDTH, OptState.setMargins);
			CreateLabel(MarginGroup, "Use custom margins", -1);
			MarginGroup.NewLine();

			// unit
            CreateLabel(MarginGroup, "Margin Units", BUTTON_WIDTH);
			// Index 0 is inches and 1 is centimetres; a stored -1 picks one by culture through
			// LocaleUnits.
			MarginUnitComboBox = CreateUnitComboBox(MarginGroup, "MarginUnitComboBox", UNIT_BOX_WIDTH, OptState.marginUnit);
			MarginGroup.NewLine();

			// top margin
            CreateLabel(MarginGroup, "Margin Top", BUTTON_WIDTH);
			// Stored twips are shown in the margin unit, e.g. 1440 twips reads "1" in inches and
			// "2.54" in cm.
			MarginTopTextBox = CreateNumberBox(MarginGroup, "", BUTTON_WIDTH, ConvertFromTwips(OptState.marginTop, OptState.marginUnit));
			MarginGroup.NewLine();

			// bottom margin
            CreateLabel(MarginGroup, "Margin Bottom", BUTTON_WIDTH);
			MarginBottomTextBox = CreateNumberBox(MarginGroup, "", BUTTON_WIDTH, ConvertFromTwips(OptState.marginBottom, OptState.marginUnit));
			MarginGroup.NewLine();

			// left margin
            CreateLabel(MarginGroup, "Margin Left", BUTTON_WIDTH);
			MarginLeftTextBox = CreateNumberBox(MarginGroup, "", BUTTON_WIDTH, ConvertFromTwips(OptState.marginLeft, OptState.marginUnit));
			MarginGroup.NewLine();

			// right margin
            CreateLabel(MarginGroup, "Margin Right", BUTTON_WIDTH);
			MarginRightTextBox = CreateNumberBox(MarginGroup, "", BUTTON_WIDTH, ConvertFromTwips(OptState.marginRight, OptState.marginUnit));

			// Hands the unit box and the four margin boxes to one gating helper, which runs once
			// now and again whenever MarginCheckBox changes.
			ActivateFieldsCheckBox(MarginCheckBox, MarginTopTextBox, MarginBottomTextBox, MarginLeftTextBox, MarginRightTextBox, MarginUnitComboBox);
			FormatBuilder.EndGroupBox(MarginGroup);

			// Borders
			FormBuilder BorderGroup = FormatBuilder.StartGroupBox("BORDER");

			// set borders
			BorderCheckBox = CreateCheckBox(BorderGroup, "BorderCheckBox", CHECKBOX_WIDTH, OptState.hasBorder);
			CreateLabel(BorderGroup, "Use custom border", -1);
			BorderGroup.NewLine();

			// border style
            CreateLabel(BorderGroup, "Border Type", BUTTON_WIDTH);
			// The nine items have a fixed order: OptState.borderType is used directly as the index
			// and Apply stores SelectedIndex back, so reordering the items changes what saved
			// values mean.
			BorderTypeComboBox = new ComboBox();
			BorderTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			BorderGroup.Add(BorderTypeComboBox, "BorderTypeListBox", BUTTON_WIDTH_LONG);

			BorderTypeComboBox.BeginUpdate( );
			BorderTypeComboBox.Items.Add("Single");
			BorderTypeComboBox.Items.Add("Double");
			BorderTypeComboBox.Items.Add("Triple");
			BorderTypeComboBox.Items.Add("Shadow");
			BorderTypeComboBox.Items.Add("Thick Thin");
			BorderTypeComboBox.Items.Add("Thick Thin Thick");
			BorderTypeComboBox.Items.Add("Thin Thick");
			BorderTypeComboBox.Items.Add("Thin Thick Thin");
			BorderTypeComboBox.Items.Add("None / Last");
			BorderTypeComboBox.EndUpdate( );

			// A stored value outside 0..8 makes the ComboBox throw ArgumentOutOfRangeException.
			BorderTypeComboBox.SelectedIndex = OptState.borderType;
			BorderGroup.NewLine();

			// border width
            CreateLabel(BorderGroup, "Border Width", BUTTON_WIDTH);
			// Border width is always shown in points, unit 2, with no unit box, e.g. 30 twips
			// shows as "1.5".
			BorderWidthTextBox = CreateNumberBox(BorderGroup, "", BUTTON_WIDTH, ConvertFromTwips(OptState.borderWidth, 2));
			CreateLabel(BorderGroup, "points", -1);
			BorderGroup.NewLine();

			// border spacing
            CreateLabel(BorderGroup, "Border Spacing", BUTTON_WIDTH);
			// Created with the raw twips value first, because its unit box is only added after it.
			// Once that box exists, the text is replaced with the converted value, which runs
			// TextValidator again.
			BorderSpacingTextBox = CreateNumberBox(BorderGroup, "", BUTTON_WIDTH, OptState.borderSpace);
			BorderSpacingUnitComboBox = CreateUnitComboBox(BorderGroup, "BorderSpacingUnitComboBox", UNIT_BOX_WIDTH, OptState.borderSpaceUnit);
			BorderSpacingTextBox.Text = String.Format("{0:0.####}", ConvertFromTwips(OptState.borderSpace, OptState.borderSpaceUnit));
			BorderGroup.NewLine();

			// border color
            CreateLabel(BorderGroup, "Border Color", BUTTON_WIDTH);
			// The button doubles as the color store: its BackColor is the chosen border color, and
			// Apply reads it from there.
			ColorPreviewButton = new Button();
			ColorPreviewButton.FlatStyle = FlatStyle.Flat;
			ColorPreviewButton.FlatAppearance.BorderSize = 0;
			ColorPreviewButton.BackColor = OptState.borderColor;
			// Picks black or white text so that "Select" stays readable on the stored color.
			ColorPreviewButton.ForeColor = GetBWColor(OptState.borderColor);
			ColorPreviewButton.Text = "Select";
			BorderGroup.Add(ColorPreviewButton, "", BUTTON_WIDTH);

			ColorPreviewButton.Click += new EventHandler(ColorPicker);

			// The border type, width, spacing, spacing unit and color button all follow
			// BorderCheckBox.
			ActivateFieldsCheckBox(BorderCheckBox, BorderTypeComboBox, BorderWidthTextBox, BorderSpacingTextBox, BorderSpacingUnitComboBox, ColorPreviewButton);
            FormatBuilder.EndGroupBox(BorderGroup);
        }

		#endregion /Format Tab

		#region Page Tab

		// Initializes it
		private void InitializePageTab()
		{
			FormBuilder PageBuilder = CreateStandardFormBuilder();
			PageBuilder.SetParent(PageTab);

			// Extra spacing
			PageBuilder.NewLines(-1);

			// Paper
			FormBuilder PaperGroup = PageBuilder.StartGroupBox("PAPER");

			// Check box
			PaperSizeCustomCheckBox = CreateCheckBox(PaperGroup, "PaperSizeCustomCheckBox", CHECKBOX_WIDTH, OptState.paperSizeCustom);
			CreateLabel(PaperGroup, "Use a custom paper size", -1);
			PaperGroup.NewLine();

			// unit
            CreateLabel(PaperGroup, "Paper Size Units", BUTTON_WIDTH);
			PaperSizeUnitComboBox = CreateUnitComboBox(PaperGroup, "PaperSizeUnitComboBox", UNIT_BOX_WIDTH, OptState.paperSizeUnit);
			PaperGroup.NewLine();

			// width
            CreateLabel(PaperGroup, "Paper Width", BUTTON_WIDTH);
			// Same conversion as the margins, in the paper unit, e.g. 12240 twips shows as "8.5"
			// in inches.
			PaperSizeWidthTextBox = CreateNumberBox(PaperGroup, "", BUTTON_WIDTH, ConvertFromTwips(OptState.paperSizeWidth, OptState.paperSizeUnit));
			PaperGroup.NewLine();

			// height
            CreateLabel(PaperGroup, "Paper Height", BUTTON_WIDTH);
			PaperSizeHeightTextBox = CreateNumberBox(PaperGroup, "", BUTTON_WIDTH, ConvertFromTwips(OptState.paperSizeHeight, OptState.paperSizeUnit));

			// activate
			ActivateFieldsCheckBox(PaperSizeCustomCheckBox, PaperSizeUnitComboBox, PaperSizeWidthTextBox, PaperSizeHeightTextBox);
			PaperGroup.NewLine();

			// Portrait/Landscape
			CreateLabel(PaperGroup, "Orientation", BUTTON_WIDTH);

			OrientLandscapeRadioButton = new RadioButton();
			PaperGroup.Add(OrientLandscapeRadioButton, "olrb", CHECKBOX_WIDTH);
			// One button gets the flag and the other its negation, so exactly one starts checked;
			// Apply reads only the portrait button.
			OrientLandscapeRadioButton.Checked = !OptState.paperOrientIsPortrait;
			CreateLabel(PaperGroup, "Landscape", -1);

			OrientPortraitRadioButton = new RadioButton();
			PaperGroup.Add(OrientPortraitRadioButton, "oprb", CHECKBOX_WIDTH);
			OrientPortraitRadioButton.Checked = OptState.paperOrientIsPortrait;
			CreateLabel(PaperGroup, "Portrait", -1);
			PageBuilder.EndGroupBox(PaperGroup);

			// Page Numbering
			FormBuilder PageNumbersGroup = PageBuilder.StartGroupBox("PAGE NUMBERING");
			PageNumCheckBox = CreateCheckBox(PageNumbersGroup, "PageNumCheckBox", CHECKBOX_WIDTH, OptState.printPageNumbers);
			CreateLabel(PageNumbersGroup, "Show page numbers", -1);
			PageNumbersGroup.NewLine();

			// "Before" Text
            CreateLabel(PageNumbersGroup, "Format", BUTTON_WIDTH);
			// Three boxes, 40 wide each, hold the text before, between and after the two sample
			// numbers of the preview.
			PageNumBeforeTextBox = CreateTextBox(PageNumbersGroup, "", UNIT_BOX_WIDTH, OptState.beforeText);
			// The handler is attached only after CreateTextBox has set the starting text, so it
			// cannot run before PageNumPreviewLabel exists further down.
			PageNumBeforeTextBox.TextChanged += new EventHandler(this.PageNumUpdatePreview);

			// "Mid" Text
			PageNumMidTextBox = CreateTextBox(PageNumbersGroup, "", UNIT_BOX_WIDTH, OptState.midText);
			PageNumMidTextBox.TextChanged += new EventHandler(this.PageNumUpdatePreview);

			// "After" Text
			PageNumAfterTextBox = CreateTextBox(PageNumbersGroup, "", UNIT_BOX_WIDTH, OptState.afterText);
			PageNumAfterTextBox.TextChanged += new EventHandler(this.PageNumUpdatePreview);

			// preview
			PageNumbersGroup.NewLine();
            CreateLabel(PageNumbersGroup, "Preview", BUTTON_WIDTH);
			// The width spans the three 40-wide format boxes above it: 3 × 40 = 120, which is
			// BUTTON_WIDTH_LONG, plus the two gaps between them.
			PageNumPreviewLabel = CreateLabel(PageNumbersGroup, "", BUTTON_WIDTH_LONG+2*PageNumbersGroup.GetHorizontalSpacing());
			PageNumPreviewLabel.TextAlign = ContentAlignment.MiddleCenter;

			// Distance from edge with unit
			PageNumbersGroup.NewLine();
            CreateLabel(PageNumbersGroup, "Edge spacing", BUTTON_WIDTH);
            // Same two-step setup as border spacing: raw twips first, then replaced by the
            // converted text once the unit box exists.
            PageNumDistanceTextBox = CreateNumberBox(PageNumbersGroup, "", BUTTON_WIDTH, OptState.distanceFromEdge);
            PageNumDistanceUnitComboBox = CreateUnitComboBox(PageNumbersGroup, "PageNumDistanceUnitComboBox", UNIT_BOX_WIDTH, OptState.distanceFromEdgeUnit);
            PageNumDistanceTextBox.Text = String.Format("{0:0.####}", ConvertFromTwips(OptState.distanceFromEdge, OptState.distanceFromEdgeUnit));

			// Alignment
			PageNumbersGroup.NewLine();
			CreateLabel(PageNumbersGroup, "Alignment", BUTTON_WIDTH);
            // A stored vertical alignment of 1 or 2 maps to index 0 or 1; Apply adds 1 back.
            PageNumVertAlignComboBox = CreateComboBox(PageNumbersGroup, "", 60, OptState.verticalAlignment - 1, new string[] { "top", "bottom" });
            // A stored horizontal alignment of 0, 4 or 8 maps to index 0, 1 or 2, e.g. 4 / 4 = 1
            // is center; Apply multiplies by 4. Integer division also truncates other values, e.g.
            // 5 shows as center.
            PageNumHorizAlignComboBox = CreateComboBox(PageNumbersGroup, "", 60, OptState.horizontalAlignment / 4, new String[] { "left", "center", "right" });

			// Update preview
			PageNumUpdatePreview(null, null);

			// The preview label is in this list too, so it follows the checkbox with the text
			// fields; its text was filled on the line above.
			ActivateFieldsCheckBox(PageNumCheckBox, PageNumBeforeTextBox, PageNumMidTextBox, PageNumAfterTextBox,
				PageNumDistanceTextBox, PageNumDistanceUnitComboBox, PageNumHorizAlignComboBox, PageNumVertAlignComboBox, PageNumPreviewLabel);


			PageBuilder.EndGroupBox(PageNumbersGroup);
		}


		#endregion /Page Tab

		#region Security Tab

		// Initializes it
		private void InitializeSecurityTab()
		{
			FormBuilder SecurityBuilder = CreateStandardFormBuilder();
			SecurityBuilder.SetParent(SecurityTab);

			// Placed on the tab itself, above the group boxes; CreateCheckBoxLine ends the row
			// after it.
			EncryptCheckBox = CreateCheckBoxLine(SecurityBuilder, "Encrypt with AES128", CHECKBOX_WIDTH, OptState.usesEncryptionAES128);

			// Extra spacing
			SecurityBuilder.NewLines(-1);

			// Passwords
			FormBuilder PasswordsGroup = SecurityBuilder.StartGroupBox("PASSWORDS");

			// Owner
			OwnerPwdCheckBox = CreateCheckBoxLine(PasswordsGroup, "Owner password", CHECKBOX_WIDTH, OptState.hasOwnerPassword);
			OwnerPwdTextBox = CreatePasswordField(PasswordsGroup, "", BUTTON_WIDTH, OptState.ownerPassword);
			// The owner box gets its own ActivateFieldsMaker, run once now and again on each
			// CheckedChanged, the same pattern ActivateFieldsCheckBox wraps.
			ActivateFieldsMaker OwnerActivate = new ActivateFieldsMaker(OwnerPwdCheckBox, OwnerPwdTextBox);
			OwnerActivate.ActivateFields(null, null);
			OwnerPwdCheckBox.CheckedChanged += new EventHandler(OwnerActivate.ActivateFields);

			//User
			PasswordsGroup.NewLine();
			UserPwdCheckBox = CreateCheckBoxLine(PasswordsGroup, "User password", CHECKBOX_WIDTH, OptState.hasUserPassword);
			UserPwdTextBox = CreatePasswordField(PasswordsGroup, "", BUTTON_WIDTH, OptState.userPassword);
			// Same gating for the user password box, driven by its own checkbox.
			ActivateFieldsMaker UserActivate = new ActivateFieldsMaker(UserPwdCheckBox, UserPwdTextBox);
			UserActivate.ActivateFields(null, null);
			UserPwdCheckBox.CheckedChanged += new EventHandler(UserActivate.ActivateFields);
			SecurityBuilder.EndGroupBox(PasswordsGroup);

			// Permissions
			FormBuilder PermissionsGroup = SecurityBuilder.StartGroupBox("PERMISSIONS");
			// Apply writes these three permissions only when both the owner and user password
			// boxes are checked; otherwise the stored permissions keep their values.
			PwdUserCanPrintCheckBox = CreateCheckBoxLine(PermissionsGroup, "User can print", CHECKBOX_WIDTH, OptState.permPrint);
			PwdUserCanCopyCheckBox = CreateCheckBoxLine(PermissionsGroup, "User can copy", CHECKBOX_WIDTH, OptState.permCopy);
			// The last row uses CreateLabeledCheckBox, so no new line follows inside the group.
			PwdUserCanModifyCheckBox = CreateLabeledCheckBox(PermissionsGroup, "User can modify", CHECKBOX_WIDTH, OptState.permModify);
			SecurityBuilder.EndGroupBox(PermissionsGroup);
		}

		#endregion /Security Tab

		#region Quality Tab

		// Initializes it
		private void InitializeQualityTab()
		{
			FormBuilder QualityBuilder = CreateStandardFormBuilder();
			QualityBuilder.SetParent(QualityTab);

			// Text compression
            CompressTextCheckBox = CreateLabeledCheckBox(QualityBuilder, "Compress text", CHECKBOX_WIDTH, OptState.compressText);

			// Images
			FormBuilder ImagesGroup = QualityBuilder.StartGroupBox("IMAGES");
			UseOrigJpegsCheckBox = CreateCheckBoxLine(ImagesGroup, "Use original JPEGs", CHECKBOX_WIDTH, OptState.useOrigJpg);
			EmfAsBmpCheckBox = CreateCheckBoxLine(ImagesGroup, "Convert EMFs to BMPs", CHECKBOX_WIDTH, OptState.emfAsBmp);

			// Picture quality
			CreateLabel(ImagesGroup, "Picture quality", BUTTON_WIDTH);
			// pictQuality is stored as 1..5 and shown as index 0..4; Apply adds 1 back, e.g.
			// "average" at index 2 saves as 3.
			PictQualityComboBox = CreateComboBox(ImagesGroup, "PictureQualityComboBox", BUTTON_WIDTH, OptState.pictQuality - 1, "lowest", "low", "average", "high", "highest");
			QualityBuilder.EndGroupBox(ImagesGroup);
		}

		#endregion /Quality Tab

		#region Compat Tab

		// Initializes it
		private void InitializeCompatabilityTab()
		{
			FormBuilder CompatBuilder = CreateStandardFormBuilder();
			CompatBuilder.SetParent(CompatTab);
			CompatTab.AutoScroll = true;

			// Extra spacing
			CompatBuilder.NewLines(-1);

			// Misc
			FormBuilder MiscGroup = CompatBuilder.StartGroupBox("MISC");
			EmbedFontsCheckBox = CreateCheckBoxLine(MiscGroup, "Embed fonts", CHECKBOX_WIDTH, OptState.embedFonts);
            LegSecPropCheckBox = CreateLabeledCheckBox(MiscGroup, "Use legacy section properties", CHECKBOX_WIDTH, OptState.legacySectionProperties);
			CompatBuilder.EndGroupBox(MiscGroup);

			// Compliance,
			CompBuilder = CompatBuilder.StartGroupBox("COMPLIANCE");
			TaggedPdfCheckBox = CreateCheckBoxLine(CompBuilder, "Tagged pdf", CHECKBOX_WIDTH, OptState.taggedPdf);
			CreateLabel(CompBuilder, "Compliance level", BUTTON_WIDTH_LONG);
			// complianceLevel is the index as is; index 5, "Pdf A3", is the one ListActivator
			// tests for.
			CompLevelComboBox = CreateComboBox(CompBuilder, "compliance", BUTTON_WIDTH, OptState.complianceLevel, "None", "Pdf A1b", "Pdf A", "Pdf A2b", "Pdf UA", "Pdf A3");

			// ... and files
			FileEmbeddings = new FileEmbedStructure(this, CompBuilder, CompBuilder.UsableWidth());
			AddButton = FileEmbedElement.CreateFileEmbedHeader(this, CompBuilder, CompBuilder.UsableWidth());
			AddButton.Click += new EventHandler(AddFile);

			// Deserialize the arraylist back to strings
			for (int i = 0; i < OptState.embedFiles.Count; i += 2)
			{
				// OptState.embedFiles is a flat list of alternating path and description, so the
				// loop steps by two and needs an even count; an odd count makes embedFiles[i+1]
				// throw. Each pass goes through AddFile, which also grows the group box.
				AddFile(null, null);
				// The element from GetHead is the one given the pair just read.
				FileEmbedElement head = FileEmbeddings.GetHead();
				head.SetPath(OptState.embedFiles[i] as string);
				head.SetDesc(OptState.embedFiles[i+1] as string);
			}

			// Runs once after the rows are loaded so they match the stored compliance level; the
			// handler is attached only afterwards.
			ListActivator(null, null);
			CompLevelComboBox.SelectedIndexChanged += new EventHandler(ListActivator);

			CompatBuilder.EndGroupBox(CompBuilder);
		}

		// Enable the file list only for the "Pdf A3" compliance level
		private void ListActivator(object sender, EventArgs e)
		{
			// Index 5 is "Pdf A3" in the list built in InitializeCompatabilityTab; any other
			// level, "None" included, deactivates the rows and the Add button.
			if (CompLevelComboBox.SelectedIndex == 5)
			{
				FileEmbeddings.ActivateAll();
				AddButton.Enabled = true;
			} else {
				FileEmbeddings.DeactivateAll();
				AddButton.Enabled = false;
			}
		}

		// Adds a file to the list. If the list gets added the dialog should be expanded
		private void AddFile(object sender, EventArgs e)
		{
			FileEmbeddings.Add();

			// Expand dialog
			GroupBox ContGroup = CompBuilder.GetParent() as GroupBox;
			// The cast expects the builder's parent to be a GroupBox. Each added file makes it two
			// line heights taller, e.g. three loaded files add six.
			ContGroup.Size = new Size(ContGroup.Size.Width, ContGroup.Size.Height + CompBuilder.LineHeightPlusSpacing() * 2);
		}

		#endregion /Compat Tab

		#region Print Tab

		// Initializes it
		private void InitializePrintTab()
		{
			FormBuilder PrintBuilder = CreateStandardFormBuilder();
			PrintBuilder.SetParent(PrintingTab);
			// Scrolls once the duplex group and the checkboxes outgrow the page.
			PrintingTab.AutoScroll = true;

			// Sits on the tab itself, with no new line after it, before the duplex group.
			NoScalingCheckBox = CreateLabeledCheckBox(PrintBuilder, "No scaling", CHECKBOX_WIDTH, OptState.noScaling);

			FormBuilder DuplexGroup = PrintBuilder.StartGroupBox("DUPLEX");
			DuplexShortCheckBox = CreateCheckBoxLine(DuplexGroup, "Duplex on short side", CHECKBOX_WIDTH, OptState.duplexShort);
			// As the last row of the group, it uses CreateLabeledCheckBox so that no new line
			// follows.
			DuplexLongCheckBox = CreateLabeledCheckBox(DuplexGroup, "Duplex on long side", CHECKBOX_WIDTH, OptState.duplexLong);
			PrintBuilder.EndGroupBox(DuplexGroup);
		}

		#endregion /Print Tab

		#region Misc Tab

		// Initializes it
		private void InitializeOtherTab()
		{
			FormBuilder OtherBuilder = CreateStandardFormBuilder();
			OtherBuilder.SetParent(OtherTab);
			OtherTab.AutoScroll = true;

			// Switches
			InWebServerCheckBox = CreateCheckBoxLine(OtherBuilder, "In web server", CHECKBOX_WIDTH, OptState.inWebServer);
			DoCachingCheckBox = CreateCheckBoxLine(OtherBuilder, "Do caching", CHECKBOX_WIDTH, OptState.doCaching);
			IsolateUnicodeCheckBox = CreateCheckBoxLine(OtherBuilder, "Isolate Unicode", CHECKBOX_WIDTH, OptState.isolateUnicode);
			HideTrackingCheckBox = CreateCheckBoxLine(OtherBuilder, "Hide tracking", CHECKBOX_WIDTH, OptState.hideTracking);
			NoTOCUpdateCheckBox = CreateCheckBoxLine(OtherBuilder, "No TOC update", CHECKBOX_WIDTH, OptState.noTocUpdate);
			ClearBackgroundCheckBox = CreateCheckBoxLine(OtherBuilder, "Clear background", CHECKBOX_WIDTH, OptState.clearBackground);
			HideCommentsCheckBox = CreateCheckBoxLine(OtherBuilder, "Hide comments", CHECKBOX_WIDTH, OptState.hideComments);

            // Omit empty page
            OmitLastEmptyPageCheckBox = CreateLabeledCheckBox(OtherBuilder, "Omit last page if empty", CHECKBOX_WIDTH, OptState.omitLastEmptyPage);
            OtherBuilder.NewLine();

            ExpandWidthCheckBox = CreateLabeledCheckBox(OtherBuilder, "Expand width", CHECKBOX_WIDTH, OptState.expandWidth);
            OtherBuilder.NewLine();

            ShrinkImagesToFitCheckBox = CreateLabeledCheckBox(OtherBuilder, "Shrink images to fit on page", CHECKBOX_WIDTH, OptState.shrinkImagesToFit);
            OtherBuilder.NewLine();

            ExactTextPlacementCheckBox = CreateLabeledCheckBox(OtherBuilder, "Exact text placement", CHECKBOX_WIDTH, OptState.exactTextPlacement);
            OtherBuilder.NewLine();

            // Last control on the tab, so no NewLine follows.
            ConvertComboBoxesCheckBox = CreateLabeledCheckBox(OtherBuilder, "Convert combo boxes", CHECKBOX_WIDTH, OptState.convertComboBox);
		}

		#endregion /MISC Tab

		#endregion /Tabs

		#region Utilities

		// Creates a FormBuilder with the standard options
		private FormBuilder CreateStandardFormBuilder()
		{
			// Every tab uses these same sizes, based on WIDTH rather than WIDTH_EXT, and passed in
			// the order FormBuilder's constructor takes.
			return new FormBuilder(WIDTH, HEIGHT, SPACING, SPACING, 15, BUTTON_HEIGHT + SPACING, SPACING, SPACING, BUTTON_HEIGHT, BUTTON_HEIGHT);
		}

		// Creates a label with a given title and width, assumes the given initializer has a new line or group box
		public Label CreateLabel(FormBuilder Builder, string title, int width)
		{
			// The title serves both as the name given to the builder and as the visible text.
			string labelname = title;
			Label InitLabel = new Label();
			Builder.Add(InitLabel, labelname, width);
			InitLabel.Text = labelname;
			return InitLabel;
		}

		// Creates a textbox with a given title and width, initialized with a given double, assumes the given initializer has a new line or group box
		public TextBox CreateNumberBox(FormBuilder Builder, string title, int width, double InitValue)
		{
			TextBox InitTextBox = new TextBox();
			Builder.Add(InitTextBox, title, width);
			// TextValidator is attached before the starting text is set, so the first value is
			// already colored.
			InitTextBox.TextChanged += new EventHandler(TextValidator);
			// Shows up to four decimals with trailing zeros dropped: 2.499656 becomes "2.4997",
			// 0.5 stays "0.5" and 2.0 becomes "2".
			InitTextBox.Text = String.Format("{0:0.####}", InitValue);
			return InitTextBox;
		}

		// Creates a textbox with a given title and width, initialized with a given string, assumes the given initializer has a new line or group box
		public TextBox CreateTextBox(FormBuilder Builder, string title, int width, string InitValue)
		{
			TextBox InitTextBox = new TextBox();
			Builder.Add(InitTextBox, title, width);
			// Plain text: no validator and no unit conversion, unlike CreateNumberBox.
			InitTextBox.Text = InitValue;
			return InitTextBox;
		}

		// Creates a check box with a given title and width, initialized with a given boolean, assumes the given initializer has a new line or group box
		public CheckBox CreateCheckBox(FormBuilder Builder, string title, int width, bool InitValue)
		{
			CheckBox InitCheck = new CheckBox();
			Builder.Add(InitCheck, title, width);
			// Unlike the two labeled variants below, the title goes only to the builder; no label
			// is created.
			InitCheck.Checked = InitValue;
			return InitCheck;
		}

		// Creates a button with a given title and width, assumes the given initializer has a new line or group box
		public Button CreateButton(FormBuilder Builder, string title, int width)
		{
			Button InitButton = new Button();
			Builder.Add(InitButton, title, width);
			// The title is both the builder name and the caption; CreatePasswordField passes an
			// empty one and relies on the tooltip instead.
			InitButton.Text = title;
			return InitButton;
		}

		// Creates a check box with a given title and width, initialized with a given boolean, assumes the given initializer has a new line or group box
		// The check box is followed by a label, which is good for checkboxen without text
		public CheckBox CreateLabeledCheckBox(FormBuilder Builder, string label, int width, bool InitValue)
		{
			// The text goes into a separate label after the box, and the row is left open for more
			// controls.
			CheckBox InitCheck = new CheckBox();
			Builder.Add(InitCheck, "", width);
			InitCheck.Checked = InitValue;
			CreateLabel(Builder, label, -1);
			return InitCheck;
		}

		// Creates a check box with a given title and width, initialized with a given boolean, assumes the given initializer has a new line or group box
		// The check box is followed by a label, which is good for checkboxen without text, immediately followed by a newline
		public CheckBox CreateCheckBoxLine(FormBuilder Builder, string label, int width, bool InitValue)
		{
			CheckBox InitCheck = new CheckBox();
			Builder.Add(InitCheck, "", width);
			InitCheck.Checked = InitValue;
			CreateLabel(Builder, label, -1);
			// Ends the row, so the next control starts on a new line.
			Builder.NewLine();
			return InitCheck;
		}

		// Creates a password field followed by a 'show' button
		public TextBox CreatePasswordField(FormBuilder Builder, string label, int width, string InitValue)
		{
			// Create password text box
			TextBox InitPwdBox = CreateTextBox(Builder, label, width, InitValue);
			// Masks the text; the button and helpers below work with this same box.
			InitPwdBox.PasswordChar = '*';

			// Create button, set it up
			Button TempButton = CreateButton(Builder, "", 30);

			// Set up tooltip
			ToolTip ShowPwdToolTip = new ToolTip();
			// Zero delay and ShowAlways make the "Show" hint appear at once, even when the form is
			// not active.
			ShowPwdToolTip.InitialDelay = 0;
			ShowPwdToolTip.ShowAlways = true;
			ShowPwdToolTip.SetToolTip(TempButton, "Show");

			// and deploy eyeball and wire up
			DrawEyeballMaker Eyeballer = new DrawEyeballMaker(TempButton, InitPwdBox, ShowPwdToolTip);
			// Both helpers receive the same button and password box; only the first also receives
			// the tooltip.
			WireUpPasswordFieldsMaker WireUpper = new WireUpPasswordFieldsMaker(TempButton, InitPwdBox);

			return InitPwdBox;
		}

		// Bit of code for handling color picking. Called when someone clicks the color preview button, attached generally
		// It returns void as it directly acts on the controls it is passed
		public void ColorPicker(object sender, EventArgs e)
		{
			// The sender is the button that was clicked, so the chosen color lands on whichever
			// control raised the event.
			Control CasedSender = sender as Control;
			// Cancelling the dialog leaves the control's colors unchanged.
			if (ColorDialog.ShowDialog() == DialogResult.OK)
			{
				CasedSender.BackColor = ColorDialog.Color;
				CasedSender.ForeColor = GetBWColor(ColorDialog.Color);
			}
		}

		//Gets a good color to draw on this color in
		public Color GetBWColor(Color color)
		{
			// The channel sum ranges from 0 to 765, and above 360 counts as light and gets black
			// text. For example, yellow is 255 + 255 + 0 = 510 and gets black, while pure red is
			// 255 and gets white.
			if (color.R + color.G + color.B > 360)
				return Color.Black;
			else
				return Color.White;
		}

		// Creates the unit combo box
		public ComboBox CreateUnitComboBox(FormBuilder Builder, string title, int width, int InitValue)
		{
			ComboBox UnitComboBox = new ComboBox();
			UnitComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			Builder.Add(UnitComboBox, title, width);

			// Add items, initialize value
			UnitComboBox.BeginUpdate();
			UnitComboBox.Items.Add("in");
			UnitComboBox.Items.Add("cm");
			UnitComboBox.EndUpdate();
			// -1 means no stored unit, so the culture decides; any other value must be 0 or 1, the
			// only two items.
			if (InitValue == -1)
				UnitComboBox.SelectedIndex = LocaleUnits();
			else
				UnitComboBox.SelectedIndex = InitValue;
			return UnitComboBox;
		}

		// Internal function to get the current unit
		public int LocaleUnits()
		{
			// Only the exact culture name "en-US" gives inches (0); every other culture, "en-GB"
			// included, gives centimetres (1).
			if (System.Globalization.CultureInfo.CurrentCulture.Name == "en-US")
				return 0;
			else
				return 1;
		}

		// Bit of code for handling creating of combo boxes; vals is a list of strings to add to the combo box
		public ComboBox CreateComboBox(FormBuilder Builder, string title, int width, int InitValue, params string[] vals)
		{
			ComboBox InitCombo = new ComboBox();
			InitCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			Builder.Add(InitCombo, title, width);

			// Add items, initialize value
			InitCombo.BeginUpdate();
			// Items are added in the order given, so a caller's stored index refers to that order.
			for (int i = 0; i < vals.Length; i++)
				InitCombo.Items.Add(vals[i]);
			InitCombo.EndUpdate();
			// InitValue must be in -1..vals.Length − 1; callers shift stored values to fit, as
			// with pictQuality − 1.
			InitCombo.SelectedIndex = InitValue;

			return InitCombo;
		}

		// Bit of code for handling text validation when inputting doubles
		private void TextValidator(object sender, EventArgs e)
		{
			TextBox CastedSender = sender as TextBox;
			try
			{
				double d = Double.Parse(CastedSender.Text);
				// Highlight if number is negative
				if (d < 0)
					CastedSender.ForeColor = Color.Red;
				// Black otherwise
				else
					CastedSender.ForeColor = Color.Black;
			} catch {
				// Highlight as red if too messed up
				CastedSender.ForeColor = Color.Red;
			}
		}

		// Updates the page number preview
		private void PageNumUpdatePreview(object sender, EventArgs e)
		{
			// The sample numbers 5 and 12 always come with spaces around them, e.g. before "Page",
			// mid "of" and after "" give "Page 5 of 12 ".
			PageNumPreviewLabel.Text = PageNumBeforeTextBox.Text + " 5 " + PageNumMidTextBox.Text + " 12 " + PageNumAfterTextBox.Text;
		}

		// Activates/Deactivates all controls based on the checkbox
		private void ActivateFieldsCheckBox(CheckBox CheckBox, params Control[] controls)
		{
			ActivateFieldsMaker Activater = new ActivateFieldsMaker(CheckBox, controls);
			// Runs once right away, so the controls match the checkbox before any click, then
			// again on every CheckedChanged.
			Activater.ActivateFields(null, null);
			CheckBox.CheckedChanged += new EventHandler(Activater.ActivateFields);
		}

		#endregion /Utilities

		#region Tab Utilities

		// Cancels - close the form
		public void CancelBtn_Click(Object sender, System.EventArgs e)
		{
			// Nothing is written to OptState, so all edits made in the dialog are dropped.
			Close();
		}

		// Saves settings to the options state and closes the form
		public void ApplyButton_Click(Object sender, System.EventArgs e)
		{
			// Kept so that a failed check can undo the fields written before it.
			OptionsState Saved = new OptionsState();
			// Taken before anything is written, so a failed check also rolls back the title and
			// orientation.
			Saved.CopyFrom(OptState);

			// General
			OptState.title = TitleBox.Text;

			// Paper
			OptState.paperSizeCustom = PaperSizeCustomCheckBox.Checked;
			// Unit and size are read only when the custom size box is checked; otherwise the
			// stored sizes stay.
			if (OptState.paperSizeCustom)
			{
				OptState.paperSizeUnit = PaperSizeUnitComboBox.SelectedIndex;

				// On a bad value, ValidateAndSet returns -1 and switches to the tab. Apply then
				// puts back the fields saved above this point and stops without closing.
				double val = ValidateAndSet(PaperSizeWidthTextBox.Text, PaperSizeUnitComboBox.SelectedIndex, "Paper width", PageTab);
				// -1 is the failure value from ValidateAndSet, which has already shown the message
				// and switched tabs.
				if (val == -1)
				{
					new HighlightSystem(PaperSizeWidthTextBox);
					OptState.CopyFrom(Saved);
					return;
				}
				// The cast truncates toward zero, e.g. 2.5 cm → 2.5 × 1440 / 2.54 = 1417.32 → 1417
				// twips.
				OptState.paperSizeWidth = (int) val;

				val = ValidateAndSet(PaperSizeHeightTextBox.Text, PaperSizeUnitComboBox.SelectedIndex, "Paper height", PageTab);
				if (val == -1)
				{
					new HighlightSystem(PaperSizeHeightTextBox);
					OptState.CopyFrom(Saved);
					return;
				}
				OptState.paperSizeHeight = (int) val;
			}
			// Saved before the margin checks, but a later failure restores it with everything
			// else.
			OptState.paperOrientIsPortrait = OrientPortraitRadioButton.Checked;

			// Margins
			OptState.setMargins = MarginCheckBox.Checked;
			if (OptState.setMargins)
			{
				// One unit covers all four margins, so it is stored before any of them is checked.
				OptState.marginUnit = MarginUnitComboBox.SelectedIndex;

				double val = ValidateAndSet(MarginTopTextBox.Text, MarginUnitComboBox.SelectedIndex, "Margin top", FormatTab);
				if (val == -1)
				{
					new HighlightSystem(MarginTopTextBox);
					OptState.CopyFrom(Saved);
					return;
				}
				OptState.marginTop = (int) val;
				val = ValidateAndSet(MarginBottomTextBox.Text, MarginUnitComboBox.SelectedIndex, "Margin bottom", FormatTab);
				if (val == -1)
				{
					new HighlightSystem(MarginBottomTextBox);
					OptState.CopyFrom(Saved);
					return;
				}
				OptState.marginBottom = (int) val;
				val = ValidateAndSet(MarginLeftTextBox.Text, MarginUnitComboBox.SelectedIndex, "Margin left", FormatTab);
				if (val == -1)
				{
					new HighlightSystem(MarginLeftTextBox);
					OptState.CopyFrom(Saved);
					return;
				}
				OptState.marginLeft = (int) val;
				val = ValidateAndSet(MarginRightTextBox.Text, MarginUnitComboBox.SelectedIndex, "Margin right", FormatTab);
				if (val == -1)
				{
					new HighlightSystem(MarginRightTextBox);
					OptState.CopyFrom(Saved);
					return;
				}
				OptState.marginRight = (int) val;
			}

			// Borders
			OptState.hasBorder = BorderCheckBox.Checked;
			if (OptState.hasBorder)
			{
				OptState.borderSpaceUnit = BorderSpacingUnitComboBox.SelectedIndex;
				OptState.borderType = BorderTypeComboBox.SelectedIndex;

				// Border width is always read in points, e.g. "1.5" → 30 twips.
				double val = ValidateAndSet(BorderWidthTextBox.Text, 2, "Border width", FormatTab);
				if (val == -1)
				{
					new HighlightSystem(BorderWidthTextBox);
					OptState.CopyFrom(Saved);
					return;
				}
				OptState.borderWidth = (int) val;

				val = ValidateAndSet(BorderSpacingTextBox.Text, BorderSpacingUnitComboBox.SelectedIndex, "Border spacing", FormatTab);
				if (val == -1)
				{
					new HighlightSystem(BorderSpacingTextBox);
					OptState.CopyFrom(Saved);
					return;
				}
				OptState.borderSpace = (int) val;
				// The color is taken from the preview button's background, where ColorPicker left
				// it.
				OptState.borderColor = ColorPreviewButton.BackColor;
			}

			// Page
			OptState.printPageNumbers = PageNumCheckBox.Checked;
			if (OptState.printPageNumbers)
			{
				// The unit and the three texts are written before the distance check, and a
				// failure there restores them too.
				OptState.distanceFromEdgeUnit = PageNumDistanceUnitComboBox.SelectedIndex;
				OptState.beforeText = PageNumBeforeTextBox.Text;
				OptState.midText = PageNumMidTextBox.Text;
				OptState.afterText = PageNumAfterTextBox.Text;
				double val = ValidateAndSet(PageNumDistanceTextBox.Text, PageNumDistanceUnitComboBox.SelectedIndex, "Page number spacing from edge", PageTab);
				if (val == -1)
				{
					new HighlightSystem(PageNumDistanceTextBox);
					OptState.CopyFrom(Saved);
					return;
				}
				OptState.distanceFromEdge = (int) val;
				OptState.verticalAlignment = PageNumVertAlignComboBox.SelectedIndex + 1;
				// Reverses the mappings used when the tab was built: vertical index + 1,
				// horizontal index × 4.
				OptState.horizontalAlignment = PageNumHorizAlignComboBox.SelectedIndex * 4;
			}
            // No check after this point can fail, so the remaining fields are written without any
            // rollback path.
            OptState.omitLastEmptyPage = OmitLastEmptyPageCheckBox.Checked;
            OptState.expandWidth = ExpandWidthCheckBox.Checked;
            OptState.shrinkImagesToFit = ShrinkImagesToFitCheckBox.Checked;
            OptState.exactTextPlacement = ExactTextPlacementCheckBox.Checked;
            OptState.convertComboBox = ConvertComboBoxesCheckBox.Checked;

            OptState.usesEncryptionAES128 = EncryptCheckBox.Checked;

			OptState.hasOwnerPassword = OwnerPwdCheckBox.Checked;
			// The user password is looked at only inside the owner branch: with no owner password,
			// hasUserPassword, userPassword and the permissions keep their stored values.
			if (OptState.hasOwnerPassword)
			{
				OptState.ownerPassword = OwnerPwdTextBox.Text;
				OptState.hasUserPassword = UserPwdCheckBox.Checked;
				if (OptState.hasUserPassword)
				{
					OptState.userPassword = UserPwdTextBox.Text;
					OptState.permPrint = PwdUserCanPrintCheckBox.Checked;
					OptState.permCopy = PwdUserCanCopyCheckBox.Checked;
					OptState.permModify = PwdUserCanModifyCheckBox.Checked;
				}
			}

			// Quality
			OptState.compressText = CompressTextCheckBox.Checked;
			OptState.useOrigJpg = UseOrigJpegsCheckBox.Checked;
			OptState.emfAsBmp = EmfAsBmpCheckBox.Checked;
			// Index 0..4 is saved as 1..5.
			OptState.pictQuality = PictQualityComboBox.SelectedIndex + 1;

			// Compat
			OptState.embedFonts = EmbedFontsCheckBox.Checked;
			OptState.legacySectionProperties = LegSecPropCheckBox.Checked;
			OptState.taggedPdf = TaggedPdfCheckBox.Checked;
			// Embeddings need to be serialized
			OptState.embedFiles.Clear();
			// Saved as an index into the six-item compliance list.
			OptState.complianceLevel = CompLevelComboBox.SelectedIndex;
			// Whatever GetStringsForState returns is copied in order into the cleared list, which
			// the compat tab reads back in pairs the next time it is built.
			ArrayList strings = FileEmbeddings.GetStringsForState();
			for (int i = 0; i < strings.Count; i++)
				OptState.embedFiles.Add(strings[i]);
			// Bye!
			FileEmbeddings.Clear();

			// Printing
			OptState.noScaling = NoScalingCheckBox.Checked;
			// The short and long duplex boxes are saved independently; nothing here keeps both
			// from being set.
			OptState.duplexShort = DuplexShortCheckBox.Checked;
			OptState.duplexLong = DuplexLongCheckBox.Checked;

			// Other
			OptState.inWebServer = InWebServerCheckBox.Checked;
			OptState.doCaching = DoCachingCheckBox.Checked;
			OptState.isolateUnicode = IsolateUnicodeCheckBox.Checked;
			OptState.hideTracking = HideTrackingCheckBox.Checked;
			OptState.noTocUpdate = NoTOCUpdateCheckBox.Checked;
			OptState.clearBackground = ClearBackgroundCheckBox.Checked;
			OptState.hideComments = HideCommentsCheckBox.Checked;

			// And bye!
			Close();
		}

		// Convert string to twips, and watch for errors
		public double ValidateAndSet(string ValueString, int unit, string name, TabPage Tab)
		{
			try
			{
				// Uses the current culture's number format; empty or non-numeric text throws and
				// lands in the catch.
				double val = Convert.ToDouble(ValueString);
				// An unknown unit does not throw: ConvertToTwips shows its own message and returns
				// -1, which passes straight through without the tab switch.
				val = ConvertToTwips(val, unit);
				return val;
			} catch {
				MessageBox.Show(name + " is an invalid number!");
				// Switch the user to the correct tab
				TabControls.SelectedTab = Tab;
				return -1;
			}
		}

		// Convert a double from one unit to twips 
		// 1 twip = 1/20 point
		// 1 point = 1/72 inch == 2.54/72 cm
		public double ConvertToTwips(double value, int unit)
		{
			// For example, 1 in → 1440, 2.54 cm → 1440 and 12 pt → 240 twips.
			switch (unit)
			{
				// cm
				case 1:
					return value * 1440 / 2.54;
				// in
				case 0:
					return value * 1440;
				// points
				case 2:
					return value * 20;
				// error
				default:
					// Unit 2, points, is passed only by the border width code; the unit boxes
					// offer just 0 and 1.
					MessageBox.Show("No valid unit specified!");
					return -1;
			}
		}

		// As above, but converts back from twips to whatever units
		public double ConvertFromTwips(double value, int unit)
		{
			// -1 picks the culture's unit, as CreateUnitComboBox does.
			if (unit == -1)
				unit = LocaleUnits();
			switch (unit)
			{
				// cm
				case 1:
					// For example, 720 twips is 0.5 in, 1.27 cm or 36 pt.
					return value * 2.54 / 1440;
				// in
				case 0:
					return value / 1440;
				// points
				case 2:
					return value / 20;
				// error
				default:
					// Shows the message and returns -1, which then gets formatted into the box as
					// "-1".
					MessageBox.Show("No valid unit specified!");
					return -1;
			}
		}

		#endregion /Tab Utilities
	}
}
