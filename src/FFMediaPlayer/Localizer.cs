using System;
using System.Resources;

namespace FFMediaPlayer
{
	internal class Localizer
	{
		private ResourceManager LocRM;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Localizer"/> class.
        /// </summary>
        public Localizer()
        {
            // The base name must match the embedded resource name in the assembly that contains
            // FFPlayer.
            LocRM = new ResourceManager("FFMediaPlayer.Localizer.StringResources", typeof(FFPlayer).Assembly);
        }

        /// <summary>
        /// Gets the <see cref="System.String"/> with the specified name.
        /// </summary>
        public string this[string name]
        {
            get
            {
                // Lookup uses the current UI culture with fallback to the neutral resources.
                string s = LocRM.GetString(name);

                // Resource text stores line breaks as a literal backslash-n, which is turned into
                // a real newline. A missing key returns a visible marker string instead of null.
                if (s != null)
                    return s.Replace("\\n", "\n");
                else
                    return string.Format("StringResource {0} not found!", name);
            }
        }
    }
}
