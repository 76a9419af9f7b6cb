/*
 * Defines the shared base for marker-type recognizers: each holds its marker type info and an
 * image processor, and subclasses supply the UI control, image processing, recognition and
 * settings load/save. The base adds settings persistence through DataContractSerializer, tried
 * first against an in-memory XML element and then against a fallback file. It also has geometry
 * helpers that intersect line segments pairwise, and a step that turns each detected MarkerData
 * into Marker entries according to the recognition mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Xml;

using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Model;


namespace norraRia.easyMarker.Processing.MarkerTypeRecognizer
{
    /// <summary>
    /// ImageProcessorType has no constraint, so the base only stores the processor, and each
    /// subclass calls its processor's own ProcessImage overload.
    /// </summary>
    public abstract class BaseMarkerTypeRecognizer<ImageProcessorType> : IMarkerTypeRecognizer
    {
        #region Properties

        public IMarkerTypeInfo MarkerTypeInfo { get; protected set; }
        protected ImageProcessorType ImageProcessor { get; set; }

        public abstract System.Windows.Forms.UserControl RecognizerControls { get; }

        #endregion // Properties

        #region Constructor(s)

        protected BaseMarkerTypeRecognizer(IMarkerTypeInfo ti, ImageProcessorType imageProcessor)
        {
            this.MarkerTypeInfo = ti;
            this.ImageProcessor = imageProcessor;
        }

        #endregion // Constructor(s)

        #region Methods


        public abstract System.Drawing.Bitmap ProcessImage(norraRia.easyMarker.CameraImage camImage, bool getProcessedImage, ref ImageExtractedInformation finalInfo);


        /// <summary>
        /// Receives an ImageExtractedInformation, the type that ProcessImage fills through its ref
        /// parameter, and appends or merges results into the caller's markers list.
        /// </summary>
        public abstract void ExecuteRecognition(MarkerRecognizerSettings settings, List<Marker> markers, ImageExtractedInformation extractedInfo);


        /// <summary>
        /// The three default values matter only to recognizers that keep line settings, which apply
        /// them when nothing could be loaded.
        /// </summary>
        public abstract void LoadSettings(IFileSystemContext fsContext, List<XmlElement> xmlSettings, int defaultLineThreshold, 
            int defaultMinLineLen, int defaultMaxLineGap);
        public abstract bool SaveSettings(IFileSystemContext fsContext, out XmlElement destElement);


        protected virtual string getRecognizerSettingsFile()
        {
            // The direct cast needs the concrete MarkerTypeInfo class; any other IMarkerTypeInfo
            // implementation throws InvalidCastException here.
            MarkerTypeInfo markerTypeInfo = (MarkerTypeInfo)MarkerTypeInfo;
            // The enum name is embedded in the file name, e.g. MarkerType.CircleAndLines gives
            // "eMMarkerTypeRec_CircleAndLines.xml"; callers resolve it through
            // IFileSystemContext.MapPath.
            return "eMMarkerTypeRec_" + markerTypeInfo.Type.ToString() + ".xml";
        }


        protected virtual SettingsType loadRecognizerSettingsFromStream<SettingsType>(Stream stream)
        {
            XmlReader xmlReader = XmlReader.Create(stream);
            // These serializer arguments (no known types, unlimited object graph, keep extension
            // data, preserve object references) must match the ones in
            // saveRecognizerSettingsToStream so saved XML reads back.
            DataContractSerializer deserializer = new DataContractSerializer(typeof(SettingsType), null, int.MaxValue, false, true, null);

            SettingsType returnObj = (SettingsType)deserializer.ReadObject(xmlReader);

            xmlReader.Close();
            return returnObj;
        }


        protected virtual SettingsType loadRecognizerSettings<SettingsType>(List<XmlElement> xmlSettings, string fallbackFilePath)
        {
            // Stays default (null for the class settings types used here) unless one of the two
            // sources deserializes successfully; callers treat null as "use defaults".
            SettingsType returnObj = default(SettingsType);

            try
            {
                // Try to load settings from xml
                string settingsTypeName = typeof(SettingsType).Name;
                // Matching is by the CLR type name, ignoring case, so the element must be named
                // like "CircleAndLinesMarkerTypeRecognizerSettings"; a null xmlSettings list
                // throws here and drops into the file fallback.
                XmlElement settingsElement = xmlSettings.FirstOrDefault(x => x.Name.Equals(settingsTypeName, StringComparison.OrdinalIgnoreCase));

                if (settingsElement != null && !String.IsNullOrWhiteSpace(settingsElement.OuterXml))
                {
                    using (MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(settingsElement.OuterXml)))
                    {
                        // Any parse or deserialization failure leaves returnObj unset and lands in
                        // the empty catch, so a bad inline element silently falls through to the
                        // file.
                        returnObj = loadRecognizerSettingsFromStream<SettingsType>(memStream);
                    }

                    // Returning here means the fallback file is never read once the inline element
                    // has loaded.
                    return returnObj;
                }
            }
            catch
            {
                // Fallback 1
            }

            try
            {
                // Try to load settings from external file
                if (File.Exists(fallbackFilePath))
                {
                    // Only reached after File.Exists, so the file already exists when it is
                    // opened.
                    using (FileStream fStream = new FileStream(fallbackFilePath, FileMode.OpenOrCreate))
                    {
                        returnObj = loadRecognizerSettingsFromStream<SettingsType>(fStream);
                    }
                }

            }
            catch (Exception)
            {
                // Do nothing. Fallback 2 for exception will be RecognizerSettings defaults
            }

            // Errors from either source never reach the caller; the result is either a
            // deserialized object or default.
            return returnObj;
        }



        private void saveRecognizerSettingsToStream<SettingsType>(Stream stream, SettingsType settingsObj, bool omitXmlDeclaration)
        {
            // UTF-8 without a byte-order mark keeps the bytes that saveRecognizerSettings decodes
            // with GetString free of a leading BOM character before LoadXml.
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true,
                OmitXmlDeclaration = omitXmlDeclaration,
                Encoding = new UTF8Encoding(false)
            };
            XmlWriter xmlWriter = XmlWriter.Create(stream, settings);
            DataContractSerializer serializer = new DataContractSerializer(typeof(SettingsType), null, int.MaxValue, false, true, null);

            serializer.WriteObject(xmlWriter, settingsObj);
            xmlWriter.Close();
        }


        /// <summary>
        /// Returns true with destElement set when the in-memory path works; only if that throws
        /// does it write the fallback file, returning false when the file write fails too, in which
        /// case destElement stays null.
        /// </summary>
        protected virtual bool saveRecognizerSettings<SettingsType>(SettingsType settingsObj, string fallbackFilePath, out XmlElement destElement)
        {
            destElement = null;

            try
            {
                // Try to save settings to xml
                using (MemoryStream memStream = new MemoryStream())
                {
                    // The XML declaration is left out because the result is parsed into a
                    // standalone element meant for embedding in a larger document.
                    saveRecognizerSettingsToStream<SettingsType>(memStream, settingsObj, true);

                    // Rewind the stream and read from the beginning
                    memStream.Seek(0, SeekOrigin.Begin);
                    string xmlString = Encoding.UTF8.GetString(memStream.ToArray());

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlString);

                    // DocumentElement belongs to this new XmlDocument; a caller placing it in
                    // another document has to import it.
                    destElement = doc.DocumentElement;
                }

                // The fallback file is not written on this path, so a successful in-memory save
                // leaves any existing file unchanged.
                return true;
            }
            catch
            {
                // Fallback 1
            }

            try
            {
                // Try to save settings to file
                using (FileStream fStream = new FileStream(fallbackFilePath, FileMode.Create))
                {
                    // FileMode.Create truncates any existing file, and this copy keeps its XML
                    // declaration because it stands alone.
                    saveRecognizerSettingsToStream<SettingsType>(fStream, settingsObj, false);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Tests each unordered pair of lines once (i &lt; j), so n lines cost n(n-1)/2 tests, e.g.
        /// 4 lines give 6 pairs, and the result holds one point per pair for which
        /// Segment.Intersection reports true. A null array yields an empty list.
        /// </summary>
        protected List<eMVector> findLinesIntersections(cvLineInfo[] lines)
        {
            List<eMVector> ret = new List<eMVector>();

            if (lines != null)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Segment s1 = new Segment(lines[i].x1, lines[i].y1, lines[i].x2, lines[i].y2);

                    for (int j = (i + 1); j < lines.Length; j++)
                    {
                        Segment s2 = new Segment(lines[j].x1, lines[j].y1, lines[j].x2, lines[j].y2);
                        eMVector intersection = new eMVector();

                        if (s1.Intersection(s2, out intersection))
                        {
                            ret.Add(intersection);
                        }
                    }
                }
            }

            return ret;
        }



        /// <summary>
        /// Same pairwise scan as findLinesIntersections, but it also records the indices of both
        /// lines in each pair, FirstIdx always lower than SecondIdx.
        /// </summary>
        protected List<IntersectionInfo> findLinesIntersectionsInfos(cvLineInfo[] lines)
        {
            List<IntersectionInfo> ret = new List<IntersectionInfo>();

            if (lines != null)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Segment s1 = new Segment(lines[i].x1, lines[i].y1, lines[i].x2, lines[i].y2);

                    for (int j = (i + 1); j < lines.Length; j++)
                    {
                        Segment s2 = new Segment(lines[j].x1, lines[j].y1, lines[j].x2, lines[j].y2);
                        eMVector intersection = new eMVector();

                        if (s1.Intersection(s2, out intersection))
                        {
                            ret.Add(new IntersectionInfo() { Intersection = intersection, FirstIdx = i, SecondIdx = j });
                        }
                    }
                }
            }

            return ret;
        }



        /// <summary>
        /// In MultiPointsMode the data joins the first existing marker whose CheckMarkerData
        /// accepts it, otherwise it starts a new marker; in SinglePointMode every call adds a new
        /// marker. Any other mode adds nothing. Lifetime and data-count limits from settings are
        /// passed to Marker.AddMarkerData in every case.
        /// </summary>
        protected void addMarkerData(MarkerData md, MarkerRecognizerSettings settings, List<Marker> markers)
        {
            if (settings.RecognitionMode == MarkerRecognitionMode.MultiPointsMode)
            {
                bool found = false;

                foreach (Marker m in markers)
                {
                    if (m.CheckMarkerData(md))
                    {
                        m.AddMarkerData(md, settings.MaxMarkerLifeTicks, settings.MaxMarkerDataCount);
                        found = true;
                        // Stopping at the first accepting marker means one MarkerData is never
                        // added to two markers.
                        break;
                    }
                }

                if (!found)
                {
                    Marker m = new Marker();

                    m.AddMarkerData(md, settings.MaxMarkerLifeTicks, settings.MaxMarkerDataCount);
                    markers.Add(m);
                }
            }
            else if  (settings.RecognitionMode == MarkerRecognitionMode.SinglePointMode)
            {
                Marker m = new Marker();

                m.AddMarkerData(md, settings.MaxMarkerLifeTicks, settings.MaxMarkerDataCount);
                markers.Add(m);
            }
        }

        #endregion // Methods
    }
}
