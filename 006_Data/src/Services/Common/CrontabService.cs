using Data.Validation;
using System;
using System.Text;
namespace Data.Services.Common
{


    /// <summary>
    /// C# library for generating and parsing .NET Core IHostBuilder CronExpression timestamps. `CronExpression` class https://airbrake.io/blog/timing/cron-expression".
    /// </summary>
    public class CronScheduleService
    {
        /// <summary>
        /// Numbers 1–12 are written unchanged into the month field and parsed back by BindFromCron,
        /// so they must keep these values.
        /// </summary>
        public enum MonthName
        {
            January = 1,
            February = 2,
            March = 3,
            April = 4,
            May = 5,
            June = 6,
            July = 7,
            August = 8,
            September = 9,
            October = 10,
            November = 11,
            December = 12
        }

        /// <summary>
        /// Numbered 1 = Sunday to 7 = Saturday. The number goes straight into the day-of-week field
        /// and is cast back when describing, so it must keep matching that field's numbering.
        /// </summary>
        public enum WeekDay
        {
            Sunday = 1,
            Monday = 2,
            Tuesday = 3,
            Wednesday = 4,
            Thursday = 5,
            Friday = 6,
            Saturday = 7
        }

        /// <summary>
        /// Only names the numbers 1–31. Nothing here checks that the day exists in the chosen
        /// month.
        /// </summary>
        public enum DayOfMonth
        {
            Day1 = 1,
            Day2,
            Day3,
            Day4,
            Day5,
            Day6,
            Day7,
            Day8,
            Day9,
            Day10,
            Day11,
            Day12,
            Day13,
            Day14,
            Day15,
            Day16,
            Day17,
            Day18,
            Day19,
            Day20,
            Day21,
            Day22,
            Day23,
            Day24,
            Day25,
            Day26,
            Day27,
            Day28,
            Day29,
            Day30,
            Day31,
        }

        /// <summary>
        /// Set how often report should be sent.
        /// EveryDay - task run every day at ...
        /// EveryWeek - task run every week on ... at ...
        /// EveryMonth - task run every month on ... at ...
        /// EveryYear - task run every year on ... of ... at ...
        /// Custom - user custom shedule
        /// </summary>
        public enum RecurrenceType
        {
            EveryDay = 0,
            EveryWeek = 1,
            EveryMonth = 2,
            EveryYear = 3,
            Custom = 4
        }

        /// <summary>
        /// When true, Time.Hours is read as an hour step rather than a clock hour.
        /// </summary>
        private bool _everyHour;
        private int? _day;
        private int? _month;
        private int? _week;
        private int? _year;
        /// <summary>
        /// Starts at 1, so a new instance with no day or weekday set emits "*" (every day) in the
        /// day-of-month field.
        /// </summary>
        private int? _everyNDays = 1;

        /// <summary>
        /// The time part of the schedule (Hours, Minutes, Seconds).
        /// </summary>
        public TimeSpan Time { get; set; }

        /// <summary>
        /// Determines day of month.
        /// Value should be between 1 and 31.
        /// Leave as null for every day.
        /// </summary>
        public DayOfMonth? Day
        {
            get
            {
                return _day.HasValue ? (DayOfMonth)_day.Value : null;
            }
            set
            {
                _day = value == null ? null : (int)value.Value;
            }
        }

        /// <summary>
        /// Determines on which month should be task executed.
        /// Leave as null for every month
        /// </summary>
        public MonthName? Month
        {
            get
            {
                return _month.HasValue ? (MonthName)_month.Value : null;
            }
            set
            {
                _month = value == null ? null : (int)value.Value;
            }
        }

        /// <summary>
        /// Determines on which day of week should be task executed. Could be used with nth value.
        /// Leave as null if not needed
        /// </summary>
        public WeekDay? Week
        {
            get
            {
                return _week.HasValue ? (WeekDay)_week.Value : null;
            }
            set
            {
                _week = value == null ? null : (int)value.Value;
            }
        }

        /// <summary>
        /// Determines which year the report is requested
        /// Leave as null if not needed
        /// </summary>
        public int? Year
        {
            get => _year;
            set => _year = value;
        }

        /// <summary>
        /// Hours schedule (0)
        /// Every hour at current time (every day, every month) 
        /// </summary>
        public bool EveryHour
        {
            get => _everyHour;
            set => _everyHour = value;
        }
        /// <summary>
        /// Interval in days between runs; null or a value of at least 1.
        /// </summary>
        public int? EveryNDays
        {
            get { return _everyNDays; }
            set
            {
                // A rejected value still clears the stored interval to null before the exception,
                // so the previous interval is lost.
                if (value != null && value < 1)
                {
                    _everyNDays = null;
                    throw new ArgumentOutOfRangeException("EveryNDays", "Value must be null or >= 1.");
                }
                else
                    _everyNDays = value;
            }
        }

        /// <summary>
        /// Determines the task recurrence (this is a helper property for user).
        /// EveryDay - task run every day at ...
        /// EveryWeek - task run every week on ... at ...
        /// EveryMonth - task run every month on ... at ...
        /// EveryYear - task run every year on ... of ... at ...
        /// Custom - user custom shedule
        /// </summary>
        public RecurrenceType Recurrence
        {
            // Checks run in this order and the first match wins. _everyNDays and EveryHour are not
            // looked at, so an every-3-days schedule still reports EveryDay. A weekday with a year
            // reports EveryWeek, and a year alone reports Custom.
            get
            {
                if (_day == null && _month == null && _week == null && _year == null)
                {
                    return RecurrenceType.EveryDay;
                }

                if (_week != null && _day == null && _month == null)
                {
                    return RecurrenceType.EveryWeek;
                }

                if (_day != null && _month == null && _week == null)
                {
                    return RecurrenceType.EveryMonth;
                }

                if (_day != null && _month != null && _year == null)
                {
                    return RecurrenceType.EveryYear;
                }

                return RecurrenceType.Custom;
            }
        }

        /// <summary>
        /// Returns the human-readable version of this CronScheduleService.
        /// </summary>
        public string Description
        {
            get
            {
                return DescribeCron();
            }
        }

        /// <summary>
        /// Returns the .NET Core IHostedService CronExpression for this CronScheduleService.
        /// </summary>
        public string CronExpression
        {
            get
            {
                return GenerateCron();
            }
        }
        /// <summary>
        /// return TimeSpan parsed from CronExpression
        /// </summary>
        public TimeSpan CronTime
        {
            // Goes through GenerateCron, so it throws whenever Validate rejects Time.
            get { return GetTimeSpanFromCron(CronExpression); }
        }
        /// <summary>
        /// CronExpression Validation
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        private void Validate()
        {
            // Only the hours, minutes and seconds components reach the cron, so Time must stay
            // below one day.
            if (this.Time < TimeSpan.Zero || this.Time.TotalHours >= 24)
            {
                throw new ArgumentOutOfRangeException("Time",
                    "Time must be between 0 and 24 hours.");
            }

        }
        /// <summary>
        /// Builds the seven-field cron expression: seconds, minutes, hours, day of month, month, day of week, year.
        /// </summary>
        /// <returns></returns>
        private string GenerateCron()
        {
            Validate();
            // An explicit day wins; a weekday alone gives "?". Otherwise the interval decides:
            // null or 1 gives "*", and 3 gives "1/3" (every 3 days from the 1st).
            string day = _day != null ? _day.ToString() : _week != null ? "?" : _everyNDays == null ? "*" :
                (_everyNDays == 1 ? "*" : "1/" + _everyNDays.Value);

            string month = _month == null ? "*" : _month.ToString();
            string dayOfWeek = _week == null ? "?" : _week.ToString();
            string year = _year == null ? "*" : _year.ToString();
            //Get hours from time if hourly option is selected
            string hours = !EveryHour ? Time.Hours.ToString() : (Time.Hours == 0 ? "*" : $"0/{Time.Hours}");

            // Time 12:30:00 with no day, month, weekday or year and interval 1 gives "0 30 12 * *
            // ? *". Seconds and minutes print without padding.
            string cron_expression = $@"{Time.Seconds} {Time.Minutes} {hours} {day} {month} {dayOfWeek} {year}";
            return cron_expression;
        }
        /// <summary>
        /// get ts property of timespan from cron expression
        /// ex : 0 0 12 1/1 * ? * =>  {12:00:00}
        /// </summary>
        /// <param name="cron"></param>
        /// <returns></returns>
        private static TimeSpan GetTimeSpanFromCron(string cron)
        {
            // Fields must be separated by single spaces. A double space yields an empty field and
            // int.Parse throws FormatException. Seconds and minutes must be plain numbers.
            string[] item = cron.Split(' ');
            if (item.Length < 6)
                throw new ArgumentException("Invalid cron expression. Must have at least 6 fields.", nameof(cron));

            int sec = int.Parse(item[0]);
            int minutes = int.Parse(item[1]);
            string[] hourItems = item[2].Split('/');
            // Uses the part after the last '/', so "0/6" gives hour 6 and "*" gives 0. A step of
            // 24 or more rolls into days instead of failing.
            int hour = item[2] == "*" ? 0 : int.Parse(hourItems[hourItems.Length - 1]);
            return new TimeSpan(hour, minutes, sec);
        }
        /// <summary>
        /// bind CronScheduleService from cron expression
        /// <para>cron expression is like :0 0 12 1/1 * ? * </para>
        /// <para>or 0 0 12 * * ? * </para>
        /// 
        /// </summary>
        /// <param name="cron"></param>
        /// <exception cref="ArgumentException"></exception>
        public void BindFromCron(string cron)
        {
            if (string.IsNullOrWhiteSpace(cron))
                throw new ArgumentException("Cron expression cannot be null or empty.", nameof(cron));

            // Same single-space rule as GetTimeSpanFromCron. The seventh field is optional and any
            // fields beyond it are ignored.
            string[] parts = cron.Split(' ');
            if (parts.Length < 6)
                throw new ArgumentException("Invalid cron expression. Must have at least 6 fields.", nameof(cron));

            int sec = int.Parse(parts[0]);
            int min = int.Parse(parts[1]);

            // Hour and EveryHour determination
            if (parts[2] == "*")
            {
                // "*" is stored as EveryHour with hour 0, which GenerateCron writes back as "*".
                _everyHour = true;
                Time = new TimeSpan(0, min, sec);
            }
            else if (parts[2].Contains("/"))
            {
                // For "a/b" the step b becomes Time.Hours, mirroring GenerateCron's "0/{Hours}".
                // The value a is parsed, so it must be numeric. With more than one '/', Time and
                // EveryHour keep their previous values.
                string[] hourParts = parts[2].Split('/');
                if (hourParts.Length == 2)
                {
                    int hourStart = int.Parse(hourParts[0]);
                    int step = int.Parse(hourParts[1]);
                    _everyHour = true;
                    Time = new TimeSpan(step, min, sec);
                }
            }
            else
            {
                _everyHour = false;
                int hour = int.Parse(parts[2]);
                Time = new TimeSpan(hour, min, sec);
            }

            // Day & EveryNDays
            if (parts[3].Contains("/"))
            {
                // "1/n" becomes an interval of n days. Any other stepped form, such as "5/2",
                // clears both day and interval.
                string[] dayParts = parts[3].Split('/');
                if (dayParts.Length == 2 && dayParts[0] == "1")
                {
                    _everyNDays = int.Parse(dayParts[1]);
                    _day = null;
                }
                else
                {
                    _day = null;
                    _everyNDays = null;
                }
            }
            else if (parts[3] == "*")
            {
                // "*" restores the default interval of 1.
                _everyNDays = 1;
                _day = null;
            }
            else if (parts[3] == "?")
            {
                // With day and interval both null, GenerateCron writes "?" only if a weekday is
                // set, and "*" otherwise.
                _day = null;
                _everyNDays = null;
            }
            else
            {
                _day = int.Parse(parts[3]);
                _everyNDays = null;
            }

            // Month
            _month = parts[4] == "*" ? null : int.Parse(parts[4]);

            // Week
            _week = (parts[5] == "?" || parts[5] == "*") ? null : int.Parse(parts[5]);

            // Year (optional 7th part)
            _year = (parts.Length > 6 && parts[6] != "*") ? int.Parse(parts[6]) : null;
        }


        /// <summary>
        /// Provides a description of the schedule using simple language.
        /// </summary>
        public string DescribeCron(string cron = null)
        {
            // Time and the day interval are always read from this instance's fields, even when
            // cron is passed; only the day, month, weekday and year text comes from parts. Without
            // an argument GenerateCron runs and may throw.
            string[] parts = cron?.Split(' ') ?? this.CronExpression.Split(' ');

            StringBuilder description = new StringBuilder();

            // Start with Time description
            if (_everyHour)
            {
                // Time.Hours is the step here, so every 3 hours at minute 5 reads "Every 03 hour
                // at minute 05:00".
                description.Append($"Every {Time.Hours:D2} hour at minute {Time.Minutes:D2}:{Time.Seconds:D2}");
            }
            else
            {
                description.Append($"At {Time.Hours:D2}:{Time.Minutes:D2}:{Time.Seconds:D2}");
            }

            // Handle Day Part (4th part); a set day or weekday takes precedence, as in GenerateCron
            if (_everyNDays != null && _day == null && _week == null)
            {
                if (_everyNDays == 1)
                    description.Append(" every day");
                else
                    description.Append($" every {_everyNDays.Value} days");
            }
            else if (parts[3] == "*")
            {
                description.Append(" every day");
            }
            else if (parts[3] == "?")
            {
                description.Append(" on any day");
            }
            else if (parts[3].EndsWith("W"))
            {
                // GenerateCron never emits "W" or "L"; these arrive only through a cron argument.
                // "15W" reads "on nearest weekday to 15".
                description.Append(" on nearest weekday to " + parts[3].TrimEnd('W'));
            }
            else if (parts[3] == "L")
            {
                description.Append(" on the last day of the month");
            }
            else
            {
                description.Append(" on the " + Ordinal(int.Parse(parts[3])) + " day");
            }

            // Handle Month Part (5th part)
            if (parts[4] == "*")
            {
                description.Append(" every month");
            }
            else
            {
                // A number outside 1–12 has no enum name and prints as the number itself.
                description.Append($" in {(MonthName)int.Parse(parts[4])}");
            }


            // Handle Day of Week Part (6th part)
            if (parts[5] != "?")
            {
                if (parts[5].EndsWith("L"))
                {
                    // "6L" reads "on the last Friday".
                    description.Append($" on the last {(WeekDay)int.Parse(parts[5].TrimEnd('L'))}");
                }
                else if (parts[5].Contains("#"))
                {
                    string[] weekParts = parts[5].Split('#');
                    // The weekday comes before '#': "2#3" reads "on the 3rd Monday of the month".
                    description.Append($" on the {Ordinal(int.Parse(weekParts[1]))} {(WeekDay)int.Parse(weekParts[0])} of the month");
                }
                else if (parts[5] != "*")
                {
                    description.Append($" on {(WeekDay)int.Parse(parts[5])}");
                }
            }
            // Handle Year Part (7th part, optional)
            if (parts.Length > 6)
            {
                // Only a seven-field expression mentions the year.
                if (parts[6] == "*")
                {
                    description.Append(" every year");
                }
                else
                {
                    description.Append(" in year " + parts[6]);
                }
            }

            return description.ToString();
        }

        /// <summary>
        /// Helper method for converting number to ordinal.
        /// 1 -> 1st
        /// 2 -> 2nd
        /// 3 -> 3rd
        /// 4 -> 4th
        /// Etc...
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private string Ordinal(int number)
        {
            // Endings 11, 12 and 13 (also 111, 112, 113) take "th" before the last-digit rule, so
            // 12 gives "12th", not "12nd".
            switch (number % 100)
            {
                case 11:
                case 12:
                case 13:
                    return $"{number}th";
            }

            switch (number % 10)
            {
                case 1:
                    return $"{number}st";

                case 2:
                    return $"{number}nd";

                case 3:
                    return $"{number}rd";

                default:
                    return $"{number}th";
            }
        }
    }

}
