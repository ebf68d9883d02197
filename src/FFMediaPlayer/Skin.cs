/*
 * Loads a named skin from an XML description under the install folder, then turns its stored text
 * settings into images and colors ready for drawing. Load deserializes the file and picks the
 * first color scheme, Initialize loads the button images and parses each scheme's colors, and
 * Unload disposes the images again. Skin exposes the active scheme's colors through forwarding
 * properties, so a scheme must be chosen before they are read. SkinScheme keeps colors as hex text
 * for XML and as Color values filled in by its own Initialize.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;

namespace FFMediaPlayer
{
    [Serializable]
    public class Skin
    {
        /// <summary>
        /// Reads Skins\&lt;skinName&gt;\skin.xml; images and colors are not loaded here and need a
        /// later Initialize call.
        /// </summary>
        public static Skin Load(string skinName)
        {
            string path = Path.Combine(Settings.GetInstallPath(), @"Skins\" + skinName);

            //read the skin description
            XmlSerializer s = new XmlSerializer(typeof(Skin));
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // DTDs are rejected and no resolver is set, so the reader does not fetch external
            // entities while parsing the skin file.
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;
            Skin skin;
            using (Stream stream = File.OpenRead(Path.Combine(path, @"skin.xml")))
            using (XmlReader reader = XmlReader.Create(stream, readerSettings))
            {
                skin = (Skin)s.Deserialize(reader);
            }
            // Name is not part of the XML, so it is set from the folder name; Initialize depends
            // on it to find the Images folder.
            skin.Name = skinName;

            // The first scheme listed becomes active; a skin file with no schemes makes this line
            // throw.
            skin.Scheme = skin.SkinSchemes[0];

            return skin;
        }

        /// <summary>
        /// All color schemes stored in the skin file; each is initialized by Initialize and one is
        /// chosen as Scheme.
        /// </summary>
        [XmlArray]
        public SkinScheme[] SkinSchemes;


        [XmlIgnore]
        public string Name = string.Empty;

        public int ButtonSize = 24;
        public int ToolStripBackMarqueeAngle  = 90;

        public string ButtonBackImage = string.Empty;
        public string ButtonOverImage = string.Empty;
        public string ButtonPushedImage = string.Empty;
        public string ButtonSplitterImage = string.Empty;
        public string DropdownOverImage = string.Empty;
        public string DropdownPushedImage = string.Empty;

        /// <summary>
        /// Active scheme that every color property below reads from; it is null until Load or
        /// SetScheme assigns it.
        /// </summary>
        [XmlIgnore]
        public SkinScheme Scheme;

        /// <summary>
        /// Images loaded by Initialize from the skin's Images folder; each stays null when its file
        /// name field is empty, and Unload disposes them.
        /// </summary>
        [XmlIgnore]
        public Image BtnBackImage;
        [XmlIgnore]
        public Image BtnOverImage;
        [XmlIgnore]
        public Image BtnPushedImage;
        [XmlIgnore]
        public Image BtnSplitterImage;
        [XmlIgnore]
        public Image DropOverImage;
        [XmlIgnore]
        public Image DropPushImage;


        /// <summary>
        /// Picks the first scheme whose name matches exactly; an unknown name leaves the current
        /// scheme in place.
        /// </summary>
        public void SetScheme(string schemeName)
        {
            foreach (SkinScheme scheme in SkinSchemes)
            {
                if (scheme.Name == schemeName)
                {
                    Scheme = scheme;
                    break;
                }
            }
        }
        
        public void Initialize()
        {
            // Images live in Skins\<Name>\Images, so Name must already be set, as Load does.
            string path = Path.Combine(Settings.GetInstallPath(), "Skins", Name);

            // An empty file name means the skin has no image for that state, and the field is left
            // null.
            if (ButtonBackImage != string.Empty)
                BtnBackImage = Image.FromFile(Path.Combine(path, "Images", ButtonBackImage));
            if (ButtonOverImage != string.Empty)
                BtnOverImage = Image.FromFile(Path.Combine(path, "Images", ButtonOverImage));
            if (ButtonPushedImage != string.Empty)
                BtnPushedImage = Image.FromFile(Path.Combine(path, "Images", ButtonPushedImage));
            if (ButtonSplitterImage != string.Empty)
                BtnSplitterImage = Image.FromFile(Path.Combine(path, "Images", ButtonSplitterImage));
            if (DropdownOverImage != string.Empty)
                DropOverImage = Image.FromFile(Path.Combine(path, "Images", DropdownOverImage));
            if (DropdownPushedImage != string.Empty)
                DropPushImage = Image.FromFile(Path.Combine(path, "Images", DropdownPushedImage));

            // Colors are parsed for every scheme, not just the active one, so switching schemes
            // later needs no further setup.
            foreach (SkinScheme scheme in SkinSchemes)
            {
                scheme.Initialize();
            }
        }


        /// <summary>
        /// Releases the loaded image handles and clears the fields so a later Initialize can load
        /// them again; scheme pens are left as they are.
        /// </summary>
        public void Unload()
        {
            if (BtnBackImage != null)
                BtnBackImage.Dispose();
            if (BtnOverImage != null)
                BtnOverImage.Dispose();
            if (BtnPushedImage != null)
                BtnPushedImage.Dispose();
            if (BtnSplitterImage != null)
                BtnSplitterImage.Dispose();
            if (DropOverImage != null)
                DropOverImage.Dispose();
            if (DropPushImage != null)
                DropPushImage.Dispose();

            BtnBackImage = null;
            BtnOverImage = null;
            BtnPushedImage = null;
            BtnSplitterImage = null;
            DropOverImage = null;
            DropPushImage = null;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Forwards to the active scheme; like all the properties below, it throws while Scheme is
        /// null.
        /// </summary>
        [XmlIgnore]
        public Color ToolStripBackMarquee1
        {
            get
            {
                return Scheme.ToolStripBackMarquee1;
            }
        }

        [XmlIgnore]
        public Color ToolStripBackMarquee2
        {
            get
            {
                return Scheme.ToolStripBackMarquee2;
            }
        }

        [XmlIgnore]
        public Color TextColor
        {
            get
            {
                return Scheme.TextColor;
            }
        }

        [XmlIgnore]
        public Color TextDisabled
        {
            get
            {
                return Scheme.TextDisabled;
            }
        }

        [XmlIgnore]
        public Color TextSelected
        {
            get
            {
                return Scheme.TextSelected;
            }
        }

        [XmlIgnore]
        public Color MenuSelection
        {
            get
            {
                return Scheme.MenuSelection;
            }
        }

        [XmlIgnore]
        public Pen MenuBorder
        {
            get
            {
                return Scheme.MenuBorder;
            }
        }

        [XmlIgnore]
        public Color BorderColor
        {
            get
            {
                return Scheme.BorderColor;
            }
        }

        [XmlIgnore]
        public Color PlaylistBackColor
        {
            get
            {
                return Scheme.PlaylistBackColor;
            }
        }

        [XmlIgnore]
        public Color PlaylistTextColor
        {
            get
            {
                return Scheme.PlaylistTextColor;
            }
        }

        [XmlIgnore]
        public Color ProgressBackMarquee1
        {
            get
            {
                return Scheme.ProgressBackMarquee1;
            }
        }

        [XmlIgnore]
        public Color ProgressBackMarquee2
        {
            get
            {
                return Scheme.ProgressBackMarquee2;
            }
        }

        [XmlIgnore]
        public Color ProgressFrontMarquee1
        {
            get
            {
                return Scheme.ProgressFrontMarquee1;
            }
        }

        [XmlIgnore]
        public Color ProgressFrontMarquee2
        {
            get
            {
                return Scheme.ProgressFrontMarquee2;
            }
        }
    }

    /// <summary>
    /// One named color set of a skin; the XML holds the RGB text fields, and Initialize turns them
    /// into the ignored Color and Pen fields.
    /// </summary>
    [Serializable]
    public class SkinScheme
    {
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// White is the default for every color the skin file leaves empty.
        /// </summary>
        [XmlIgnore]
        public Color ToolStripBackMarquee1 = Color.White;
        [XmlIgnore]
        public Color ToolStripBackMarquee2 = Color.White;
        [XmlIgnore]
        public Color TextColor = Color.White;
        [XmlIgnore]
        public Color TextSelected = Color.White;
        [XmlIgnore]
        public Color TextDisabled = Color.White;
        [XmlIgnore]
        public Color MenuSelection = Color.White;
        /// <summary>
        /// Stays null unless MenuBorderRGB is given, since no default pen is created.
        /// </summary>
        [XmlIgnore]
        public Pen MenuBorder;
        [XmlIgnore]
        public Color BorderColor = Color.White;
        [XmlIgnore]
        public Color PlaylistBackColor = Color.White;
        [XmlIgnore]
        public Color PlaylistTextColor = Color.White;
        [XmlIgnore]
        public Color ProgressBackMarquee1 = Color.White;
        [XmlIgnore]
        public Color ProgressBackMarquee2 = Color.White;
        [XmlIgnore]
        public Color ProgressFrontMarquee1 = Color.White;
        [XmlIgnore]
        public Color ProgressFrontMarquee2 = Color.White;

        /// <summary>
        /// Hex color text as written in the skin file, such as "#FF8000"; an empty value keeps the
        /// matching color at its default.
        /// </summary>
        public string ToolStripBackMarquee1RGB = string.Empty;
        public string ToolStripBackMarquee2RGB = string.Empty;
        public string TextColorRGB = string.Empty;
        public string TextSelectedRGB = string.Empty;
        public string TextDisabledRGB = string.Empty;
        public string MenuSelectionRGB = string.Empty;
        public string MenuBorderRGB = string.Empty;
        public string BorderColorRGB = string.Empty;
        public string PlaylistBackColorRGB = string.Empty;
        public string PlaylistTextColorRGB = string.Empty;
        public string ProgressBackMarquee1RGB = string.Empty;
        public string ProgressBackMarquee2RGB = string.Empty;
        public string ProgressFrontMarquee1RGB = string.Empty;
        public string ProgressFrontMarquee2RGB = string.Empty;


        /// <summary>
        /// Must run before the colors are used; until then every color is white and MenuBorder is
        /// null.
        /// </summary>
        public void Initialize()
        {
            if (ToolStripBackMarquee1RGB != string.Empty)
                ToolStripBackMarquee1 = ColorFromString(ToolStripBackMarquee1RGB);
            if (ToolStripBackMarquee2RGB != string.Empty)
                ToolStripBackMarquee2 = ColorFromString(ToolStripBackMarquee2RGB); 
            if (TextColorRGB != string.Empty)
                TextColor = ColorFromString(TextColorRGB);
            if (TextDisabledRGB != string.Empty)
                TextDisabled = ColorFromString(TextDisabledRGB);
            if (TextSelectedRGB != string.Empty)
                TextSelected = ColorFromString(TextSelectedRGB);
            if (MenuSelectionRGB != string.Empty)
                MenuSelection = ColorFromString(MenuSelectionRGB);
            if (MenuBorderRGB != string.Empty)
                MenuBorder = new Pen(ColorFromString(MenuBorderRGB));
            if (BorderColorRGB != string.Empty)
                BorderColor = ColorFromString(BorderColorRGB);
            if (PlaylistBackColorRGB != string.Empty)
                PlaylistBackColor = ColorFromString(PlaylistBackColorRGB);
            if (PlaylistTextColorRGB != string.Empty)
                PlaylistTextColor = ColorFromString(PlaylistTextColorRGB);
            if (ProgressBackMarquee1RGB != string.Empty)
                ProgressBackMarquee1 = ColorFromString(ProgressBackMarquee1RGB);
            if (ProgressBackMarquee2RGB != string.Empty)
                ProgressBackMarquee2 = ColorFromString(ProgressBackMarquee2RGB);
            if (ProgressFrontMarquee1RGB != string.Empty)
                ProgressFrontMarquee1 = ColorFromString(ProgressFrontMarquee1RGB);
            if (ProgressFrontMarquee2RGB != string.Empty)
                ProgressFrontMarquee2 = ColorFromString(ProgressFrontMarquee2RGB);
        }

        /// <summary>
        /// Reads the six hex digits after the first character and ignores any characters after
        /// them.
        /// </summary>
        private Color ColorFromString(string color)
        {
            // For "#FF8000", the digits parse to 0xFF8000, giving red 255, green 128, blue 0 with
            // alpha 0, and the outer call sets alpha to 255 so the color is opaque. Text shorter
            // than seven characters throws from Substring, and non-hex digits throw from the
            // parse.
            return Color.FromArgb(255, Color.FromArgb(int.Parse(color.Substring(1, 6), System.Globalization.NumberStyles.HexNumber)));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
