/*
 * The program's start (program/) and the part's tests create the internal controllers and read
 * the configuration's internal messages.
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("LicensingClientProgram")]
[assembly: InternalsVisibleTo("007.LicensingClient.Tests")]
