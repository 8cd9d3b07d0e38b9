/*
 * Holds an enabled flag, a save-as-PDF flag and a weekly schedule of start and end times per day,
 * and converts them to and from XML text. ToXML writes each day with its numeric DayOfWeek and
 * each period's times as tick counts, and the string constructor reads that shape back. Clone
 * round-trips through both to build an independent copy, and Equals compares the flags and the
 * schedule contents.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace weldeRel.Settings
{
    public class OCRSettings : ICloneable
    {
        /// <summary>
        /// Per day, a list of periods keyed and sorted by start time with the end time as value, so
        /// two periods on one day cannot share a start.
        /// </summary>
        public SortedList<DayOfWeek, SortedList<DateTime, DateTime>> Schedule { get; set; }

        public Boolean Enabled { get; set; }
        public Boolean SaveAsPDF { get; set; }

        public OCRSettings()
        {
            SaveAsPDF = true;
            Schedule = new SortedList<DayOfWeek, SortedList<DateTime, DateTime>>();
            // Adds Sunday (0) through Saturday (6), each with no periods.
            for (int i = 0; i < 7; ++i)
                Schedule.Add((DayOfWeek)i, new SortedList<DateTime, DateTime>());
        }

        public OCRSettings(String xml) : this()
        {
            if (String.IsNullOrEmpty(xml) == false)
            {
                XDocument doc = XDocument.Parse(xml);
                // Drops the seven empty days from this(), so only days present in the XML appear.
                // A repeated i attribute makes Add throw ArgumentException.
                Schedule = new SortedList<DayOfWeek, SortedList<DateTime, DateTime>>();

                var days = doc.Root.Element("Schedule").Elements();
                foreach (XElement e in days)
                {
                    // The i attribute holds the numeric day as ToXML writes it, for example 1 for
                    // Monday.
                    DayOfWeek day = (DayOfWeek)Int32.Parse(e.Attribute("i").Value);
                    Schedule.Add(day, new SortedList<DateTime, DateTime>());
                    // Every child element of a day is read as a period, whatever its name.
                    var periods = e.Elements();
                    foreach (XElement p in periods)
                    {
                        // Rebuilds times from tick counts; for example, 288000000000 ticks is
                        // 08:00 on 1 January of year 1. The restored DateTime has
                        // DateTimeKind.Unspecified, whatever kind was saved.
                        DateTime start = new DateTime(Int64.Parse(p.Element("start").Value));
                        DateTime end = new DateTime(Int64.Parse(p.Element("end").Value));
                        Schedule[day].Add(start, end);
                    }
                }
                // Both elements are required. If either is absent, Element returns null and
                // reading Value throws NullReferenceException.
                Enabled = Boolean.Parse(doc.Root.Element("Enabled").Value);
                SaveAsPDF = Boolean.Parse(doc.Root.Element("SaveAsPDF").Value);
            }
        }

        public String ToXML()
        {
            XDocument doc = new XDocument();
            doc.Add(new XElement("OCRSettings"));

            XElement scheduleElement = new XElement("Schedule");
            foreach (KeyValuePair<DayOfWeek, SortedList<DateTime, DateTime>> pair in Schedule)
            {
                XElement day = new XElement("Day", new XAttribute("i", ((int)pair.Key).ToString()));

                foreach (KeyValuePair<DateTime, DateTime> range in pair.Value)
                {
                    day.Add(new XElement("Period", new XElement("start", range.Key.Ticks.ToString()), new XElement("end", range.Value.Ticks.ToString())));
                }

                scheduleElement.Add(day);
            }
            doc.Root.Add(scheduleElement);

            // XElement writes booleans as lowercase true or false, which Boolean.Parse in the
            // constructor accepts.
            doc.Root.Add(new XElement("Enabled", Enabled));
            doc.Root.Add(new XElement("SaveAsPDF", SaveAsPDF));

            return doc.ToString();
        }

        #region ICloneable Members

        public object Clone()
        {
            // Makes a deep copy by a round trip through XML, so the clone's DateTime values lose
            // their Kind.
            return new OCRSettings(this.ToXML());
        }

        #endregion

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            OCRSettings other = obj as OCRSettings;

            if (other == null)
                return false;

            if (other.Enabled != this.Enabled)
                return false;

            if (other.SaveAsPDF != this.SaveAsPDF)
                return false;

            // Day counts must match, and an instance parsed from XML may hold fewer than seven
            // days.
            if (other.Schedule.Count != this.Schedule.Count)
                return false;

            //iterate over the schedule
            foreach (KeyValuePair<DayOfWeek, SortedList<DateTime, DateTime>> pair in this.Schedule)
            {
                if (!other.Schedule.ContainsKey(pair.Key))
                    return false;

                if (other.Schedule[pair.Key].Count != pair.Value.Count)
                    return false;

                foreach (KeyValuePair<DateTime, DateTime> period in pair.Value)
                {
                    // Starts are matched as keys, while each end is looked up among all of that
                    // day's end times rather than paired with its own start.
                    if (!other.Schedule[pair.Key].ContainsKey(period.Key))
                        return false;

                    if (!other.Schedule[pair.Key].ContainsValue(period.Value))
                        return false;
                }
            }

            return true;
        }
    }
}
