/*
 * Holds a HorzName and a list of profile names that starts empty.
 */
using System.Collections.Generic;

namespace BranoVex.Models
{
    public class AlignmentXML
    {
        public string HorzName { get; set; }
        public List<string> ProfileNames { get; set; } = new List<string>();
    }
}
