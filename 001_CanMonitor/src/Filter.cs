using System;

namespace CanMonitor
{
    /// <summary>
    /// Reception Filter information
    /// Multiple reception filter can be set concurrently if needed
    /// </summary>
    public struct Filter
    {
        /// <summary>
        /// Type takes one of these three codes, but nothing checks it. A default Filter has Type 0,
        /// which matches none of them, and a null Pattern and Mask.
        /// </summary>
        public const uint PASS = 1;                 /* Let pass the response */
        public const uint BLOCK = 2;                /* Do not let pass the response */
        public const uint FLOWCONTROL = 3;          /* Filter for Flow control frames */
        public string Pattern;                      /* Filter pattern hexadecimal representation */
        public string Mask;                         /* Filter mask hexadecimal representation */
        public uint Type;                           /* Filter type */

        /// <summary>
        /// Filter class constructor 
        /// </summary>
        /// <param name="Filter_Type">This filter type</param>
        /// <param name="Filter_Pattern">Corresponding pattern</param>
        /// <param name="Filter_Mask">Corresponding mask</param>
        public Filter(uint Filter_Type, string Filter_Pattern, string Filter_Mask)
        {
            // The values are stored as given. Type may be any uint, and the pattern and mask
            // strings are not checked for hex content or matching length.
            Type = Filter_Type;
            Pattern = Filter_Pattern;
            Mask = Filter_Mask;
        }

    }
}
