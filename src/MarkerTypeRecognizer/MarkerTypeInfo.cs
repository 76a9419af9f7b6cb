/*
 * Wraps a MarkerType value, exposing its integer value as TypeId and looking up a localised
 * display name under the resource key built from the type name plus "_MarkerTypeName".
 */
using norraRia.easyMarker.Processing.UI;
using System;
using System.Text;

namespace norraRia.easyMarker.Processing.MarkerTypeRecognizer
{
    public class MarkerTypeInfo : IMarkerTypeInfo
    {
        public int TypeId { get { return (int)this.Type; } }
        public string Name { get { return ProcesingResource.ResourceManager.GetString(this.Type + "_MarkerTypeName", ProcesingResource.Culture); } }
        public MarkerType Type { get; private set; }

        public MarkerTypeInfo(MarkerType t)
        {
            this.Type = t;
        }
    }
}
