using System;
using AldeFen.Processing.Settings;

namespace AldeFen.Processing.Batch
{
    /// <summary>
    /// Class to store a complete specification of paramenters used for 
    /// a Quarevel HDR/Exposure fusion process
    /// </summary>
    public struct CustomSettings
    {

        /// <summary>
        /// An enumeration with the different types of sttings (preset or custom)
        /// </summary>
        public enum SettingsType
        {
            ///<summary> Settings correspond to a built-in preset </summary>
            BuiltInPreset,
            
            ///<summary> Settings correspond to a user-defined preset </summary>
            CustomPreset,
            
            ///<summary> Settings are not a preset </summary>
            CustomSettings,

            // The forms name the same three types these ways.
            Preset = BuiltInPreset, BuiltinPreset = BuiltInPreset, UserPreset = CustomPreset, Custom = CustomSettings,
        }

        /// <summary>
        /// Because this is a struct, assignment and passing by value copy all fields. Changing a
        /// copy, such as one read from a list, leaves the stored instance unchanged.
        /// </summary>
        XmpSettings settings;
        /// <summary>
        /// The settings to be applied
        /// </summary>
        public AldeFen.Processing.Settings.XmpSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        string name;
        /// <summary>
        /// The name of the settings (empty if not from a named preset)
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        
        /// <summary>
        /// The property CustomSettingsFileName exposes this field. The field is separate from
        /// fileName, which holds the output path.
        /// </summary>
        string presetFileName;
        /// <summary>
        /// The full path to the custom preset XMP file, if not a customized build-in or user preset
        /// </summary>
        public string CustomSettingsFileName
        {
            get { return presetFileName; }
            set { presetFileName = value; }
        }


        string fileName;
        /// <summary>
        /// The full path to the output file
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// This is zero on a default instance.
        /// </summary>
        int processingMethod;
        /// <summary>
        /// The processing method to use for this file
        /// </summary>
        public int ProcessingMethod
        {
            get { return processingMethod; }
            set { processingMethod = value; }
        }

        /// <summary>
        /// A default CustomSettings has Type equal to BuiltInPreset, because that member is the
        /// enum's zero value. Set Type explicitly when building custom settings.
        /// </summary>
        SettingsType type;
        /// <summary>
        /// Whether these parameters specify a preset or custom settings
        /// </summary>
        public SettingsType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Get a printable representation of these settings
        /// </summary>
        public override string ToString()
        {
            // Name is null on a default instance because nothing initialises it, so callers that
            // display this should allow for null or an empty string.
            return Name;
        }
    }
}
