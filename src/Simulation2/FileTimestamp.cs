/*
 * Plain holder for a file name, an integer version and two DateTime stamps, with no logic.
 */
namespace Simulation2
{
    using System;

    internal class FileTimestamp
    {
        public DateTime CreatedAt;

        public string FileName;

        public int Version;

        public DateTime ModifiedAt;
    }
}
