/*
 * Holds one row read from the simple timezone view: an id, a name and two time spans.
 */
using System;

namespace DRAREREX.Intellect.QueueLength.Models
{
    public class SimpleTimeZone
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public TimeSpan Time1 { get; set; }
        public TimeSpan Time2 { get; set; }
    }
}
