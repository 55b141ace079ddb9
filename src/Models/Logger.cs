/*
 * One log entry: a LogTypes value, a display brush and message text; ToString joins type and
 * message with a pipe.
 */
using System;
using System.Windows.Media;

namespace BranoVex.Models
{
    public class Logger
    {
        public LogTypes Type { get; set; }

        public SolidColorBrush BrushColor { get; set; }

        public string message { get; set; }

        public override string ToString()
        {
            return Type.ToString() + "|" + message;
        }
    }
}
