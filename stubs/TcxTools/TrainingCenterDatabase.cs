// Stand-in for TcxTools: XmlSerializer classes for the parts of the TCX v2 format the app reads
// (courses and their track points). Files are read for real; nothing else is modelled.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TcxTools
{
    [XmlRoot("TrainingCenterDatabase", Namespace = Tcx.Namespace)]
    [XmlType(Namespace = Tcx.Namespace)]
    public class TrainingCenterDatabase
    {
        [XmlArray("Courses")]
        [XmlArrayItem("Course")]
        public List<Course_t> Courses { get; set; }
    }

    [XmlType(Namespace = Tcx.Namespace)]
    public class Course_t
    {
        /// <summary>The course's track points, in order.</summary>
        [XmlArray("Track")]
        [XmlArrayItem("Trackpoint")]
        public List<Trackpoint> Track { get; set; }
    }

    [XmlType(Namespace = Tcx.Namespace)]
    public class Trackpoint
    {
        public Position_t Position { get; set; }

        public double AltitudeMeters { get; set; }

        public double DistanceMeters { get; set; }
    }

    [XmlType(Namespace = Tcx.Namespace)]
    public class Position_t
    {
        public double LatitudeDegrees { get; set; }

        public double LongitudeDegrees { get; set; }
    }

    internal static class Tcx
    {
        public const string Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2";
    }
}
