/*
 * Builds a two-column settings dialog by reflection over Settings: each listed name gets a control
 * chosen by the runtime type of its current value, and every edit is written back through the same
 * field or property at once. UpdatePreferences loads the current values into the controls; it
 * raises the updating flag so the change events it triggers write nothing back. Choosing a skin
 * refills the scheme list and selects its first scheme, and a scheme choice stores both names and
 * raises SkinChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace FFMediaPlayer
{
	/// <summary>
	/// The preferences dialog. Each control is tagged with the name of the Settings member it
	/// edits, and every change is written straight back into Settings; FFPlayer applies and
	/// saves them when the dialog closes.
	/// </summary>
	internal class Preferences : Form
	{
		public event EventHandler SkinChanged;
		public event EventHandler VideoSizingChanged;

		private Localizer Loc;
		private TableLayoutPanel table = new TableLayoutPanel();
		private List<Control> settingControls = new List<Control>();
		private ComboBox cmbSkin = new ComboBox();
		private ComboBox cmbScheme = new ComboBox();
		private PropertyGrid gridKeys = new PropertyGrid();
		/// <summary>
		/// Set while UpdatePreferences fills the controls, so setting_Changed and the scheme
		/// handler ignore the change events that filling causes.
		/// </summary>
		private bool updating;

		public Preferences(Localizer loc)
		{
			Loc = loc;
			Text = Loc["prefTitle"];
			ClientSize = new Size(780, 820);
			table.Dock = DockStyle.Fill;
			table.AutoScroll = true;
			table.ColumnCount = 2;
			gridKeys.Dock = DockStyle.Right;
			gridKeys.Width = 340;
			Button btnClose = new Button();
			btnClose.Text = Loc["prefClose"];
			btnClose.Dock = DockStyle.Bottom;
			btnClose.Click += delegate { Close(); };
			CancelButton = btnClose;
			// The table is added first, so WinForms docks it last and it fills the space left by
			// the key grid on the right and the Close button at the bottom.
			Controls.AddRange(new Control[] { table, gridKeys, btnClose });

			// Lists the skins as the Skins menu does; a folder whose skin fails to load is skipped.
			foreach (DirectoryInfo dir in new DirectoryInfo(Path.Combine(Settings.GetInstallPath(), "Skins")).GetDirectories())
			{
				try
				{
					cmbSkin.Items.Add(Skin.Load(dir.Name));
				}
				catch (Exception)
				{
				}
			}
			cmbSkin.DropDownStyle = cmbScheme.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbSkin.SelectedIndexChanged += new EventHandler(cmbSkin_SelectedIndexChanged);
			cmbScheme.SelectedIndexChanged += new EventHandler(cmbScheme_SelectedIndexChanged);
			AddRow("prefSkin", cmbSkin);
			AddRow("prefScheme", cmbScheme);

			foreach (string name in new string[] { "VideoRenderer", "UseYUV", "VideoSize", "OpenZoom",
				"VideoSizingWindowed", "VideoSizingFullscreen", "LockAspectRatio", "ExponentialAudio",
				"VolumeStepSize", "SeekStepSize", "RefreshRate", "RefreshRateSeekbar", "HighPriority",
				"MinimizeToTray", "TrayOnClose", "DirectoryMode", "AutoTogglePlaylist", "OpenUnknownFiles",
				"OpenFolders", "OpenFoldersRecursive", "OpenSortFiles", "OpenSortInlineDirectories",
				"PauseWhenSeeking", "ShowActiveFile", "IgnoreErrors", "VideoExensions", "AudioExensions",
				"RegisterOnStartup" })
			{
				// The control follows the value's runtime type, so each listed setting must
				// already hold a non-null value when the dialog is built.
				Type type = GetSetting(name).GetType();
				Control control;
				if (type == typeof(bool))
				{
					control = new CheckBox();
					((CheckBox)control).CheckedChanged += new EventHandler(setting_Changed);
				}
				else if (type == typeof(int))
				{
					NumericUpDown number = new NumericUpDown();
					// Stored int settings must lie between 1 and 1000, because UpdatePreferences
					// assigns them to Value, which rejects anything outside this range.
					number.Minimum = 1;
					number.Maximum = 1000;
					number.ValueChanged += new EventHandler(setting_Changed);
					control = number;
				}
				else if (type == typeof(string))
				{
					control = new TextBox();
					control.Width = 200;
					control.TextChanged += new EventHandler(setting_Changed);
				}
				else
				{
					// Any other type is taken as an enum; its values fill a fixed list, and
					// UpdatePreferences selects the boxed setting value by equality.
					ComboBox combo = new ComboBox();
					combo.DropDownStyle = ComboBoxStyle.DropDownList;
					foreach (object value in Enum.GetValues(type))
					{
						combo.Items.Add(value);
					}
					combo.SelectedIndexChanged += new EventHandler(setting_Changed);
					control = combo;
				}
				control.Tag = name;
				settingControls.Add(control);
				AddRow("pref" + name, control);
			}
		}

		private void AddRow(string key, Control control)
		{
			// A check box carries its own localized text and spans both columns; any other control
			// gets a label in the first column and sits in the second.
			if (control is CheckBox)
			{
				control.Text = Loc[key];
				control.AutoSize = true;
				table.Controls.Add(control);
				table.SetColumnSpan(control, 2);
			}
			else
			{
				Label label = new Label();
				label.Text = Loc[key];
				label.AutoSize = true;
				label.Anchor = AnchorStyles.Left;
				table.Controls.Add(label);
				table.Controls.Add(control);
			}
		}

		/// <summary>
		/// Enum settings are read and written through their Settings properties, the others
		/// through their fields.
		/// </summary>
		private static object GetSetting(string name)
		{
			FieldInfo field = typeof(Settings).GetField(name);
			// The name must match a public static field or property of Settings; a field is used
			// when both exist.
			return field != null ? field.GetValue(null) : typeof(Settings).GetProperty(name).GetValue(null, null);
		}

		public void UpdatePreferences()
		{
			updating = true;
			foreach (Control control in settingControls)
			{
				object value = GetSetting((string)control.Tag);
				if (control is CheckBox)
					((CheckBox)control).Checked = (bool)value;
				else if (control is NumericUpDown)
					((NumericUpDown)control).Value = (int)value;
				else if (control is ComboBox)
					((ComboBox)control).SelectedItem = value;
				else
					control.Text = (string)value;
			}
			// The skin must be selected before the scheme: selecting it refills cmbScheme with
			// that skin's schemes, and only then can the stored scheme be found among them.
			foreach (Skin skin in cmbSkin.Items)
			{
				if (skin.Name == Settings.Skin)
					cmbSkin.SelectedItem = skin;
			}
			foreach (SkinScheme scheme in cmbScheme.Items)
			{
				if (scheme.Name == Settings.SkinScheme)
					cmbScheme.SelectedItem = scheme;
			}
			gridKeys.SelectedObject = Settings.KeySettings;
			updating = false;
		}

		private void setting_Changed(object sender, EventArgs e)
		{
			if (updating) return;
			Control control = (Control)sender;
			string name = (string)control.Tag;
			// Text is the fallback value, used for text boxes; a check box gives its bool, a
			// number box its value cast to int, a combo its enum value.
			object value = control.Text;
			if (control is CheckBox)
				value = ((CheckBox)control).Checked;
			else if (control is NumericUpDown)
				value = (int)((NumericUpDown)control).Value;
			else if (control is ComboBox)
				value = ((ComboBox)control).SelectedItem;
			FieldInfo field = typeof(Settings).GetField(name);
			if (field != null)
				field.SetValue(null, value);
			else
				typeof(Settings).GetProperty(name).SetValue(null, value, null);
			// Only VideoSizingWindowed and VideoSizingFullscreen match this prefix, so listeners
			// hear of a sizing change while the dialog is still open.
			if (name.StartsWith("VideoSizing") && VideoSizingChanged != null)
				VideoSizingChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Mono without a window manager leaves the keyboard with the hidden dialog; the owner
		/// takes it back, as it does on Windows.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (!Visible && Owner != null)
				Owner.Focus();
			base.OnVisibleChanged(e);
		}

		private void cmbSkin_SelectedIndexChanged(object sender, EventArgs e)
		{
			cmbScheme.Items.Clear();
			cmbScheme.Items.AddRange(((Skin)cmbSkin.SelectedItem).SkinSchemes);
			// Selecting the first scheme fires cmbScheme_SelectedIndexChanged, which stores the
			// new skin; the chosen skin needs at least one scheme here.
			cmbScheme.SelectedIndex = 0;
		}

		private void cmbScheme_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing the list on a skin change selects nothing for a moment.
			if (updating || cmbScheme.SelectedIndex < 0) return;
			Settings.Skin = ((Skin)cmbSkin.SelectedItem).Name;
			Settings.SkinScheme = ((SkinScheme)cmbScheme.SelectedItem).Name;
			if (SkinChanged != null)
				SkinChanged(this, EventArgs.Empty);
		}
	}
}
