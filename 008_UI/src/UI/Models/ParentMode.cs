/*
 * Describes a parent mode setting by its kind and an end time in Unix epoch seconds. The
 * constructor keeps the raw seconds and also converts them to a DateTime through a utility.
 */
using System;

namespace UI.Models
{
    public class ParentMode
    {
        public enum ParentModeType
        {
            Disabled,
            Mins30,
            Hour,
            Custom,
            SystemSleepOrLogOff
        }

        public ParentModeType Type { get; }

        public long EndTimeEpoch { get; }

        public DateTime EndTime { get; }

        public bool Active { get; }

        public ParentMode(ParentModeType type, long endTimeEpochSecs)
        {
            Type = type;
            EndTimeEpoch = endTimeEpochSecs;
            EndTime = Valtedor.Utils.DateTimeUtils.ParseUnixTimestamp(endTimeEpochSecs);
            // Every type other than Disabled counts as active, whatever the end time is.
            Active = Type != ParentModeType.Disabled;
        }
    }
}
