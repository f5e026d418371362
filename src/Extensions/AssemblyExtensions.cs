/*
 * Derives an assembly's build time from its version numbers. If that value is implausible, it uses
 * the file's last write time instead.
 */
using System;
using System.Reflection;
using System.IO;

namespace DatabaseAssessmentTool.Extensions
{
    /// <summary>
    /// Extensions for the <see cref="Assembly"/> object.
    /// </summary>
    public static class AssemblyExtensions
    {
        /// <summary>
        /// Gets the date of build time of the assembly.
        /// </summary>
        /// <param name="asm">The ASM.</param>
        public static DateTime GetBuildDate(this Assembly asm)
        {
            System.Version version = asm.GetName().Version;
            // Build counts days from the base date and Revision counts two-second steps; for
            // example, Revision 1800 adds 3600 seconds.
            DateTime buildDate = new DateTime(2000, 1, 1)
                                .AddDays(version.Build)
                                .AddSeconds(version.Revision * 2);
            // Adds an hour when the derived time falls inside that year's daylight saving period.
            if (TimeZone.IsDaylightSavingTime(buildDate,
                                              TimeZone.CurrentTimeZone.GetDaylightChanges(buildDate.Year)))
            {
                buildDate = buildDate.AddHours(1);
            }

            // A future time, a Build below 730 or a zero Revision is treated as unusable.
            if (buildDate > DateTime.Now || version.Build < 730 || version.Revision == 0)
            {
                try
                {
                    buildDate = File.GetLastWriteTime(asm.Location);
                }
                catch (Exception)
                {
                    // If the file time can't be read, MaxValue is returned instead of throwing.
                    buildDate = DateTime.MaxValue;
                }
            }

            return buildDate;
        }
    }
}
