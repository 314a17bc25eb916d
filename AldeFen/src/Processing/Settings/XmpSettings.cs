using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using Quarevel.Misc;
using Quarevel.Utils;

namespace AldeFen.Processing.Settings
{
    /// <summary>
    /// XmpSettings is a set of processing settings kept as named values. The tone-mapping and
    /// fusion settings lay their values out in a parameter array of ParamCount floats, which they
    /// read and write as an XMP packet: presets are .xmp files, and the same packet is embedded
    /// into saved images. The packet holds one rdf:Description with a Method attribute and one
    /// attribute per named parameter, all in the XmpNamespace.
    /// </summary>
    public class XmpSettings : Hashtable
    {
        //-------------------------------------------------------------------//
        #region "Constants"

        public const int ParamCount = 60;
        public const string XmpNamespace = "http://ns.quarevel.com/settings/1.0/";
        private const string XmpPrefix = "qs";
        private const string RdfNamespace = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        private const string MethodAttribute = "Method";

        public enum ESettingsType
        {
            projectBuiltinDefault,
            projectSticky,
        }

        // Settings read from .xmp files, by file name.
        private static readonly Dictionary<string, XmpSettings> cache =
            new Dictionary<string, XmpSettings>(StringComparer.OrdinalIgnoreCase);

        #endregion
        //-------------------------------------------------------------------//
        #region "Constructor(s)"

        public XmpSettings()
        {
            DefaultSticky = true;
        }

        public XmpSettings(XmpSettings baseSettings)
            : this()
        {
            if (baseSettings != null)
            {
                ApplySettings(baseSettings);
                CopyDescription(baseSettings);
            }
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Public Properties"

        public event QuarevelEvents.SettingsChangedHandler SettingsChanged;

        /// <summary>
        /// The method number shared by EToneMappingMethod and EBlendingType, -1 for settings that
        /// belong to no such method.
        /// </summary>
        public virtual int MethodNumber
        {
            get { return -1; }
        }

        public string PresetName { get; set; }

        /// <summary>
        /// The .xmp file these settings were read from, null when they were not read from a file.
        /// </summary>
        public string LastFileNameLoaded { get; set; }

        /// <summary>
        /// The categories a builtin preset is listed under.
        /// </summary>
        public string[] Labels { get; protected set; }

        /// <summary>
        /// When false, SaveSticky keeps these settings from becoming the next session's values.
        /// </summary>
        public bool DefaultSticky { get; set; }

        public string StickyFileName
        {
            get
            {
                return Path.Combine(RegistryAccess.UserDataPath, "Sticky", String.Format("Sticky{0}.xmp", MethodNumber));
            }
        }

        public bool AllowDifferentSize
        {
            get { return GetPropertyBool("AllowDifferentSize"); }
            set { this["AllowDifferentSize"] = value; }
        }

        public virtual bool AlignImages
        {
            get { return GetPropertyBool("AlignImages"); }
            set { this["AlignImages"] = value; }
        }

        public EAlignmentType AlignmentType
        {
            get { return (EAlignmentType)GetPropertyInt("AlignmentType"); }
            set { this["AlignmentType"] = (int)value; }
        }

        public float AlignmentMaxShiftProportion
        {
            get { return GetPropertyFloat("AlignmentMaxShiftProportion"); }
            set { this["AlignmentMaxShiftProportion"] = value; }
        }

        public bool AlignmentCrop
        {
            get { return GetPropertyBool("AlignmentCrop"); }
            set { this["AlignmentCrop"] = value; }
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Value Accessors"

        // A value stored with another type reads as the default of the asked type.
        public int GetPropertyInt(string key)
        {
            return this[key] is int ? (int)this[key] : 0;
        }

        public float GetPropertyFloat(string key)
        {
            return this[key] is float ? (float)this[key] : 0f;
        }

        public string GetPropertyString(string key)
        {
            return this[key] as string ?? String.Empty;
        }

        public bool GetPropertyBool(string key)
        {
            return this[key] is bool ? (bool)this[key] : false;
        }

        protected void SetValue(string key, float value)
        {
            this[key] = value;
            FireSettingsChangedEvent();
        }

        public void FireSettingsChangedEvent(bool manual)
        {
            QuarevelEvents.SettingsChangedHandler handler = SettingsChanged;
            if (handler != null)
                handler(manual);
        }

        protected void FireSettingsChangedEvent()
        {
            FireSettingsChangedEvent(true);
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Copy and Apply"

        public virtual XmpSettings GetCopy()
        {
            XmpSettings copy = (XmpSettings)Activator.CreateInstance(GetType());
            copy.ApplySettings(this);
            copy.CopyDescription(this);
            return copy;
        }

        public override object Clone()
        {
            return GetCopy();
        }

        /// <summary>
        /// Copies every value of settings2Apply into these settings, the method included.
        /// </summary>
        public virtual void ApplySettings(XmpSettings settings2Apply)
        {
            CopyValues(settings2Apply);
        }

        public void ApplySettings(Hashtable settings2Apply)
        {
            XmpSettings xmpSettings = settings2Apply as XmpSettings;
            if (xmpSettings != null)
                ApplySettings(xmpSettings);
            else
                CopyValues(settings2Apply);
        }

        private void CopyValues(IDictionary values)
        {
            if (values == null || ReferenceEquals(values, this))
                return;

            foreach (DictionaryEntry entry in values)
            {
                this[entry.Key] = entry.Value;
            }
            FireSettingsChangedEvent();
        }

        private void CopyDescription(XmpSettings source)
        {
            PresetName = source.PresetName;
            LastFileNameLoaded = source.LastFileNameLoaded;
            Labels = source.Labels;
            DefaultSticky = source.DefaultSticky;
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Parameter Array"

        /// <summary>
        /// The name of the value at the given slot of the parameter array, null for an unused slot.
        /// </summary>
        protected virtual string GetParamName(int index)
        {
            return null;
        }

        private string[] GetParamNames()
        {
            return Enumerable.Range(0, ParamCount).Select(i => GetParamName(i)).ToArray();
        }

        public virtual float[] GetParams()
        {
            float[] parameters = new float[ParamCount];
            WriteParams(parameters, GetParamNames());
            return parameters;
        }

        public virtual void SetParams(object[] parameters)
        {
            ReadParams(Array.ConvertAll(parameters, Convert.ToSingle), GetParamNames());
            FireSettingsChangedEvent();
        }

        // Writes the values named in names into the slots of parameters. A value never set leaves
        // its slot as it is.
        protected void WriteParams(float[] parameters, string[] names)
        {
            for (int i = 0; i < names.Length && i < parameters.Length; i++)
            {
                if (names[i] != null && ContainsKey(names[i]))
                    parameters[i] = Convert.ToSingle(this[names[i]]);
            }
        }

        protected void ReadParams(float[] parameters, string[] names)
        {
            for (int i = 0; i < names.Length && i < parameters.Length; i++)
            {
                if (names[i] != null)
                    this[names[i]] = parameters[i];
            }
        }

        /// <summary>
        /// Names of the colour and blending slots that SharedProcessingSettings lays out from slot
        /// 20 on: the per-colour saturation, temperature and brightness (for example 32 is
        /// "TemperatureOrange"), then the blending values.
        /// </summary>
        protected static string SharedParamName(int index)
        {
            if (index > 20 && index < 50 && index % 10 != 0 &&
                index % 10 < Enum.GetValues(typeof(ESettingsColorNames)).Length)
                return String.Format("{0}{1}", (SharedProcessingSettings.ESettingColorIndex)(index / 10 - 2),
                    (ESettingsColorNames)(index % 10));
            switch (index)
            {
                case 51: return "BlendOpacity";
                case 52: return "BlendRelativeEV";
                case 53: return "BlendCustomPhoto";
                case 55: return "BlendSelectionsCount";
                default: return null;
            }
        }

        /// <summary>
        /// Names of a layout written as "name:value" tokens separated by spaces, a "-" token
        /// standing for a slot without a value.
        /// </summary>
        protected static string[] LayoutNames(string layout)
        {
            return layout.Split(' ').Select(t => t == "-" ? null : t.Split(':')[0]).ToArray();
        }

        protected static float[] LayoutValues(string layout)
        {
            return layout.Split(' ')
                .Select(t => t == "-" ? 0f : Single.Parse(t.Split(':')[1], CultureInfo.InvariantCulture))
                .ToArray();
        }

        protected void ApplyValues(string values)
        {
            ReadParams(LayoutValues(values), LayoutNames(values));
            FireSettingsChangedEvent();
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Defaults and Sticky Settings"

        /// <summary>
        /// The base settings have no default values: all of them are removed.
        /// </summary>
        public virtual void SetDefault()
        {
            Clear();
            FireSettingsChangedEvent();
        }

        public virtual void SetSticky()
        {
            LoadSticky();
        }

        // Takes the values saved by SaveSticky, or the defaults when there are none.
        protected void LoadSticky()
        {
            XmpSettings sticky = GetSettingsForFile(StickyFileName);
            if (sticky != null && sticky.MethodNumber == MethodNumber)
                ApplySettings(sticky);
            else
                SetDefault();
        }

        public void SaveSticky()
        {
            if (DefaultSticky && MethodNumber >= 0)
                WriteXmpFile(StickyFileName);
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "XMP"

        public virtual void SaveXmpParams(string xmpFileName)
        {
            WriteXmpFile(xmpFileName);
        }

        protected void WriteXmpFile(string xmpFileName)
        {
            string directory = Path.GetDirectoryName(xmpFileName);
            if (!String.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            File.WriteAllText(xmpFileName, GetXmpPacket(MethodNumber, GetParams()), new UTF8Encoding(false));
            RemoveFromCache(xmpFileName);
        }

        /// <summary>
        /// Returns the XMP packet of the given method's parameter array, one attribute per named
        /// slot.
        /// </summary>
        public static string GetXmpPacket(int methodNumber, float[] parameters)
        {
            XmpSettings layout = CreateForMethod(methodNumber);
            StringBuilder packet = new StringBuilder();
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.OmitXmlDeclaration = true;
            writerSettings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(packet, writerSettings))
            {
                writer.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
                writer.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
                writer.WriteStartElement("rdf", "RDF", RdfNamespace);
                writer.WriteStartElement("rdf", "Description", RdfNamespace);
                writer.WriteAttributeString("rdf", "about", RdfNamespace, String.Empty);
                writer.WriteAttributeString("xmlns", XmpPrefix, null, XmpNamespace);
                writer.WriteAttributeString(XmpPrefix, MethodAttribute, XmpNamespace,
                    methodNumber.ToString(CultureInfo.InvariantCulture));
                for (int i = 0; layout != null && i < parameters.Length && i < ParamCount; i++)
                {
                    string name = layout.GetParamName(i);
                    if (name != null)
                        writer.WriteAttributeString(XmpPrefix, name, XmpNamespace,
                            parameters[i].ToString("R", CultureInfo.InvariantCulture));
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteProcessingInstruction("xpacket", "end=\"w\"");
            }
            return packet.ToString();
        }

        /// <summary>
        /// Reads the settings description of an XMP packet: returns its method number (-1 when
        /// there is none) and, when parameters is given, puts each value found into its slot.
        /// </summary>
        public static int ParseXmpPacket(string xmp, float[] parameters)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xmp.Trim('\0', ' ', '\r', '\n', '\t', '\uFEFF'));
            foreach (XmlElement description in document.GetElementsByTagName("Description", RdfNamespace))
            {
                string method = description.GetAttribute(MethodAttribute, XmpNamespace);
                if (method.Length == 0)
                    continue;

                int methodNumber = Int32.Parse(method, CultureInfo.InvariantCulture);
                XmpSettings layout = parameters == null ? null : CreateForMethod(methodNumber);
                for (int i = 0; layout != null && i < parameters.Length && i < ParamCount; i++)
                {
                    string name = layout.GetParamName(i);
                    string value = name == null ? String.Empty : description.GetAttribute(name, XmpNamespace);
                    if (value.Length > 0)
                        parameters[i] = Single.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                return methodNumber;
            }
            return -1;
        }

        /// <summary>
        /// Returns the settings of a preset: an .xmp file, "*" followed by a method number for that
        /// method's builtin defaults, or the name of the Average or Auto fusion. Returns null when
        /// the file can't be read. Each call returns a new object.
        /// </summary>
        public static XmpSettings GetSettingsForFile(string xmpFileName)
        {
            if (String.IsNullOrEmpty(xmpFileName))
                return null;
            if (xmpFileName == LocalText.TextTxtAve)
                return new BlendingSettings(EBlendingType.Average);
            if (xmpFileName == LocalText.TextPresetThumbnailsFusionAuto)
                return new BlendingSettings(EBlendingType.Auto);

            int builtinMethod;
            if (xmpFileName.StartsWith("*") &&
                Int32.TryParse(xmpFileName.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out builtinMethod))
                return CreateForMethod(builtinMethod);

            XmpSettings settings;
            lock (cache)
            {
                if (!cache.TryGetValue(xmpFileName, out settings))
                {
                    settings = ReadXmpFile(xmpFileName);
                    if (settings == null)
                        return null;
                    cache[xmpFileName] = settings;
                }
            }

            XmpSettings copy = settings.GetCopy();
            copy.LastFileNameLoaded = xmpFileName;
            return copy;
        }

        public static bool HasXmpParamsInCache(string xmpFileName)
        {
            lock (cache)
                return cache.ContainsKey(xmpFileName);
        }

        public static void RemoveFromCache(string xmpFileName)
        {
            lock (cache)
                cache.Remove(xmpFileName);
        }

        private static XmpSettings ReadXmpFile(string xmpFileName)
        {
            if (!File.Exists(xmpFileName))
                return null;
            try
            {
                string xmp = File.ReadAllText(xmpFileName);
                XmpSettings settings = CreateForMethod(ParseXmpPacket(xmp, null));
                if (settings == null)
                    return null;

                // Values the file does not hold keep their defaults.
                float[] parameters = settings.GetParams();
                ParseXmpPacket(xmp, parameters);
                settings.SetParams(Array.ConvertAll(parameters, p => (object)p));
                return settings;
            }
            catch (Exception e) when (e is XmlException || e is FormatException || e is OverflowException || e is IOException)
            {
                return null;
            }
        }

        // The default settings of a method number, null for a number that names no method.
        private static XmpSettings CreateForMethod(int methodNumber)
        {
            if (methodNumber >= (int)EToneMappingMethod.DetailsEnhancer && methodNumber <= (int)EToneMappingMethod.ToneBalancer)
                return new ToneMappingSettings((EToneMappingMethod)methodNumber);
            if (methodNumber >= (int)EBlendingType.Adjust && methodNumber <= (int)EBlendingType.Realistic)
                return new BlendingSettings((EBlendingType)methodNumber);
            return null;
        }

        #endregion
    }
}
